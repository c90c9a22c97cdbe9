// Stand-in for the CRM 4.0 discovery service (Microsoft.Crm.Sdk.Discovery and its proxy): answers the sign-in
// policy, and a CRM ticket for an organization in exchange for a ticket that the Passport stand-in issued.
using System;
using System.Collections.Generic;
using System.Web.Services;
using System.Web.Services.Protocols;
using Microsoft.Crm.Passport.IdCrl;
using Microsoft.Crm.Sdk.Proxy;

namespace Microsoft.Crm.Sdk.Discovery
{
    public abstract class Request
    {
    }

    public abstract class Response
    {
    }

    public class RetrievePolicyRequest : Request
    {
    }

    public class RetrievePolicyResponse : Response
    {
        public string Policy;
    }

    public class RetrieveCrmTicketRequest : Request
    {
        public string OrganizationName;
        public string PassportTicket;
    }

    public class RetrieveCrmTicketResponse : Response
    {
        public string CrmTicket;
    }
}

namespace Microsoft.Crm.Sdk.Discovery.Proxy
{
    [WebServiceBinding(Name = "CrmDiscoveryServiceSoap", Namespace = "urn:crm-stand-in")]
    public class CrmDiscoveryService : SoapHttpClientProtocol
    {
        // CRM ticket -> { organization, Passport user }
        private static readonly Dictionary<string, string[]> s_crmTickets = new Dictionary<string, string[]>();

        public Response Execute(Request request)
        {
            if (request is RetrievePolicyRequest)
            {
                // The policy is always MBI here, while the real discovery service returns the
                // policy it is configured with.
                return new RetrievePolicyResponse { Policy = "MBI" };
            }
            // Any other request type, such as RetrieveOrganizationsRequest, throws
            // InvalidCastException here.
            RetrieveCrmTicketRequest ticketRequest = (RetrieveCrmTicketRequest)request;
            string user = LogonManager.TicketUser(ticketRequest.PassportTicket);
            if (user == null)
            {
                throw Organization.Fault("The Passport ticket was not issued by Passport");
            }
            string crmTicket = Guid.NewGuid().ToString();
            s_crmTickets[crmTicket] = new string[] { ticketRequest.OrganizationName, user };
            return new RetrieveCrmTicketResponse { CrmTicket = crmTicket };
        }

        // the organization and the user that a CRM ticket was issued for, or null
        internal static string[] TicketHolder(string crmTicket)
        {
            string[] holder;
            return s_crmTickets.TryGetValue(crmTicket ?? "", out holder) ? holder : null;
        }
    }
}
