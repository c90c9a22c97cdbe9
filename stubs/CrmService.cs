// Stand-in for the CRM 4.0 web service proxy (Microsoft.Crm.Sdk.Proxy.CrmService) and the CRM server behind it.
// The framework's SoapHttpClientProtocol gives Url, Credentials and the connection settings; no request leaves
// the machine: each organization is kept in one XML file named after it in the working directory.
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using Microsoft.Crm.Sdk;

namespace Microsoft.Crm.Sdk.Proxy
{
    [WebServiceBinding(Name = "CrmServiceSoap", Namespace = "urn:crm-stand-in")]
    public class CrmService : SoapHttpClientProtocol
    {
        public CrmAuthenticationToken CrmAuthenticationTokenValue;

        public Response Execute(Request request)
        {
            return Call(request.Run);
        }

        public Guid Create(BusinessEntity entity)
        {
            return Call(organization => organization.Store(entity));
        }

        public BusinessEntityCollection RetrieveMultiple(QueryExpression query)
        {
            return Call(query.Run);
        }

        // runs a call on the organization's stored state and saves it
        private T Call<T>(Func<Organization, T> run)
        {
            Organization organization = new Organization(this);
            T result = run(organization);
            organization.Save();
            return result;
        }
    }

    public abstract class Request
    {
        internal abstract Response Run(Organization organization);
    }

    public abstract class Response
    {
    }
}
