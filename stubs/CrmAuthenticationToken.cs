// Stand-in for the CRM 4.0 SDK's authentication token (Microsoft.Crm.Sdk), written from its callers here.
namespace Microsoft.Crm.Sdk
{
    public class CrmAuthenticationToken
    {
        public string OrganizationName;
        public int AuthenticationType;
        public string CrmTicket;
    }
}
