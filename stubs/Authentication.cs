// Stand-in for the CRM server's authentication helpers (Microsoft.Crm.Authentication) and the Active Directory
// and configuration database behind them. The configuration database is one file, MSCRM_CONFIG.xml, beside
// the organizations' files. Each domain account has its own SID, S-1-5-21 followed by four sub-authorities
// taken from its name; those sixteen bytes are the Guid that stands for it.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Xml;

namespace Microsoft.Crm.Authentication
{
    public static class CrmPrincipal
    {
        public static void AddPrincipalToConfigDB(Guid organizationId, Guid userId, string authInfo)
        {
            string fileName = Path.Combine(Environment.CurrentDirectory, "MSCRM_CONFIG.xml");
            XmlDocument config = new XmlDocument();
            if (File.Exists(fileName))
            {
                config.Load(fileName);
            }
            else
            {
                config.AppendChild(config.CreateElement("config"));
            }
            XmlElement principal = (XmlElement)config.DocumentElement.AppendChild(config.CreateElement("principal"));
            principal.SetAttribute("organizationid", organizationId.ToString());
            principal.SetAttribute("systemuserid", userId.ToString());
            principal.SetAttribute("authinfo", authInfo);
            config.Save(fileName);
        }
    }

    public static class SecurityUtils
    {
        // revision 1, five sub-authorities, NT authority (5), 21
        private static readonly byte[] s_domainSidPrefix = { 1, 5, 0, 0, 0, 0, 0, 5, 21, 0, 0, 0 };

        public static byte[] GetSidFromAccount(string account)
        {
            using (MD5 md5 = MD5.Create())
            {
                return GetSidFromAD(new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(account.ToLowerInvariant()))));
            }
        }

        public static Guid GetGuidFromSid(byte[] sid)
        {
            return new Guid(sid.Skip(s_domainSidPrefix.Length).ToArray());
        }

        public static byte[] GetSidFromAD(Guid sidGuid)
        {
            return s_domainSidPrefix.Concat(sidGuid.ToByteArray()).ToArray();
        }
    }

    public static class CrmWindowsIdentity
    {
        public static string GetUserToken(SecurityIdentifier sid)
        {
            return "W:" + sid.Value;
        }
    }
}
