// Stand-in for the CRM 4.0 customization messages (Microsoft.Crm.Sdk.Proxy): an import is kept in the
// organization's file, unpublished, until it is published.
using System.Xml;

namespace Microsoft.Crm.Sdk.Proxy
{
    public class ImportAllXmlRequest : Request
    {
        public string CustomizationXml;

        internal override Response Run(Organization organization)
        {
            XmlDocument customization = new XmlDocument();
            customization.LoadXml(CustomizationXml);
            if (customization.DocumentElement.Name != "ImportExportXml")
            {
                throw Organization.Fault("The customization file's root element is not ImportExportXml");
            }
            XmlElement root = organization.Xml.DocumentElement;
            XmlNode stored = root.SelectSingleNode("customizations");
            if (stored != null)
            {
                // An earlier stored import is replaced whole, so only the latest is kept; the CRM
                // server merges an import into the existing customizations.
                root.RemoveChild(stored);
            }
            XmlElement customizations = organization.Xml.CreateElement("customizations");
            customizations.SetAttribute("published", "false");
            customizations.AppendChild(organization.Xml.ImportNode(customization.DocumentElement, true));
            root.AppendChild(customizations);
            return new ImportAllXmlResponse();
        }
    }

    public class ImportAllXmlResponse : Response
    {
    }

    public class PublishAllXmlRequest : Request
    {
        internal override Response Run(Organization organization)
        {
            XmlElement customizations = (XmlElement)organization.Xml.DocumentElement.SelectSingleNode("customizations");
            if (customizations != null)
            {
                customizations.SetAttribute("published", "true");
            }
            return new PublishAllXmlResponse();
        }
    }

    public class PublishAllXmlResponse : Response
    {
    }
}
