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
            Organization organization = new Organization(this);
            Response response = request.Run(organization);
            organization.Save();
            return response;
        }

        public Guid Create(BusinessEntity entity)
        {
            Organization organization = new Organization(this);
            Guid id = organization.Store(entity);
            organization.Save();
            return id;
        }

        public BusinessEntityCollection RetrieveMultiple(QueryExpression query)
        {
            throw Organization.Fault("RetrieveMultiple is not handled by the stand-in");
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
