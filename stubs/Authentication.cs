// Stand-in for the CRM server's authentication helpers (Microsoft.Crm.Authentication) and the Active
// Directory behind them.
using System;
using System.Security.Principal;

namespace Microsoft.Crm.Authentication
{
    public static class CrmPrincipal
    {
        public static void AddPrincipalToConfigDB(Guid organizationId, Guid userId, string authInfo)
        {
            throw new NotSupportedException("The configuration database is not handled by the stand-in");
        }
    }

    public static class SecurityUtils
    {
        public static byte[] GetSidFromAccount(string account)
        {
            throw new NotSupportedException("Active Directory is not handled by the stand-in");
        }

        public static Guid GetGuidFromSid(byte[] sid)
        {
            throw new NotSupportedException("Active Directory is not handled by the stand-in");
        }

        public static byte[] GetSidFromAD(Guid sidGuid)
        {
            throw new NotSupportedException("Active Directory is not handled by the stand-in");
        }
    }

    public static class CrmWindowsIdentity
    {
        public static string GetUserToken(SecurityIdentifier sid)
        {
            throw new NotSupportedException("Active Directory is not handled by the stand-in");
        }
    }
}
