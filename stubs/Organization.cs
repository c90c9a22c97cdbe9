// Stand-in for the CRM server's organization database: one XML file a organization, named after it in the
// working directory, loaded for each call and saved after it.
using System;
using System.IO;
using System.Web.Services.Protocols;
using System.Xml;
using Microsoft.Crm.Sdk.Discovery.Proxy;

namespace Microsoft.Crm.Sdk.Proxy
{
    internal class Organization
    {
        internal readonly XmlDocument Xml = new XmlDocument();
        private readonly string m_fileName;

        internal Organization(CrmService service)
        {
            CrmAuthenticationToken token = service.CrmAuthenticationTokenValue;
            string[] holder = CrmDiscoveryService.TicketHolder(token.CrmTicket);
            if (token.AuthenticationType == 1 && (holder == null || holder[0] != token.OrganizationName))
            {
                throw Fault("The CRM ticket was not issued for organization " + token.OrganizationName);
            }
            m_fileName = Path.Combine(Environment.CurrentDirectory, token.OrganizationName + ".xml");
            if (File.Exists(m_fileName))
            {
                Xml.Load(m_fileName);
            }
            else
            {
                Xml.AppendChild(Xml.CreateElement("organization")).Attributes.Append(Xml.CreateAttribute("name")).Value = token.OrganizationName;
            }
        }

        internal void Save()
        {
            Xml.Save(m_fileName);
        }

        internal static SoapException Fault(string message)
        {
            XmlDocument doc = new XmlDocument();
            XmlNode detail = doc.CreateElement("detail");
            detail.AppendChild(doc.CreateElement("description")).InnerText = message;
            return new SoapException(message, SoapException.ClientFaultCode, "", detail);
        }
    }
}
