// Stand-in for the CRM server's organization database: one XML file an organization, named after it in the
// working directory, loaded for each call and saved after it. A new organization is made as CRM makes one:
// a root business unit named after it, a "System Administrator" role in that unit, and the caller as its
// first system user. Each record is stored as its proxy class serializes, with its id in an id attribute.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Crm.Sdk.Discovery.Proxy;

namespace Microsoft.Crm.Sdk.Proxy
{
    internal class Organization
    {
        internal readonly XmlDocument Xml = new XmlDocument();
        internal readonly string Caller;
        private readonly string m_fileName;

        internal Organization(CrmService service)
        {
            CrmAuthenticationToken token = service.CrmAuthenticationTokenValue;
            string[] holder = CrmDiscoveryService.TicketHolder(token.CrmTicket);
            if (token.AuthenticationType == 1 && (holder == null || holder[0] != token.OrganizationName))
            {
                throw Fault("The CRM ticket was not issued for organization " + token.OrganizationName);
            }
            NetworkCredential credential = service.Credentials as NetworkCredential;
            Caller = token.AuthenticationType == 1 ? holder[1] : credential == null ? null : credential.Domain + "\\" + credential.UserName;
            m_fileName = Path.Combine(Environment.CurrentDirectory, token.OrganizationName + ".xml");
            if (File.Exists(m_fileName))
            {
                Xml.Load(m_fileName);
                return;
            }
            XmlElement root = (XmlElement)Xml.AppendChild(Xml.CreateElement("organization"));
            root.SetAttribute("name", token.OrganizationName);
            root.SetAttribute("id", Guid.NewGuid().ToString());
            Lookup unit = new Lookup { type = "businessunit", Value = Store(new businessunit { name = token.OrganizationName }) };
            Store(new role { name = "System Administrator", businessunitid = unit });
            Store(new systemuser { domainname = Caller, businessunitid = unit, organizationid = new Lookup { type = "organization", Value = Id } });
        }

        internal Guid Id
        {
            get { return new Guid(Xml.DocumentElement.GetAttribute("id")); }
        }

        // stores a new record under a new id, refusing a lookup to a record that doesn't exist; a new business
        // unit gets copies of its parent unit's roles (the root unit's when it names no parent)
        internal Guid Store(BusinessEntity entity)
        {
            foreach (FieldInfo field in entity.GetType().GetFields())
            {
                Lookup lookup = field.GetValue(entity) as Lookup;
                if (lookup != null && Find(lookup.Value) == null)
                {
                    throw Fault(String.Format("{0}: no record has the id {1}", field.Name, lookup.Value));
                }
            }
            Guid id = Insert(entity);
            businessunit unit = entity as businessunit;
            if (unit != null)
            {
                string parentId = unit.parentbusinessunitid != null ? unit.parentbusinessunitid.Value.ToString() : ((XmlElement)Xml.DocumentElement.SelectSingleNode("businessunit")).GetAttribute("id");
                foreach (XmlElement parentRole in Select("role", new Dictionary<string, string> { { "businessunitid", parentId } }))
                {
                    Store(new role { name = parentRole["name"].InnerText, businessunitid = new Lookup { type = "businessunit", Value = id } });
                }
            }
            return id;
        }

        // stores a record under a new id as it is
        internal Guid Insert(BusinessEntity entity)
        {
            Guid id = Guid.NewGuid();
            entity.GetType().GetFields().First(field => field.FieldType == typeof(Key)).SetValue(entity, new Key(id));
            Append(Xml.DocumentElement, entity, entity.GetType().Name).SetAttribute("id", id.ToString());
            return id;
        }

        // the stored record of that entity and id; refused when there is none
        internal XmlElement Record(string entityName, Guid id)
        {
            XmlElement record = Find(id);
            if (record == null || record.Name != entityName)
            {
                throw Fault(String.Format("{0} with id {1} does not exist", entityName, id));
            }
            return record;
        }

        // sets a field of a stored record to a value, as its class serializes
        internal static void SetField(XmlElement record, string name, object value)
        {
            XmlNode old = record[name];
            XmlElement field = Append(record, value, name);
            if (old != null)
            {
                record.ReplaceChild(field, old);
            }
        }

        // appends a value as its class serializes, in an element of that name
        internal static XmlElement Append(XmlNode parent, object value, string name)
        {
            XmlSerializer serializer = new XmlSerializer(value.GetType(), new XmlRootAttribute(name));
            StringWriter text = new StringWriter();
            serializer.Serialize(text, value, new XmlSerializerNamespaces(new XmlQualifiedName[] { XmlQualifiedName.Empty }));
            XmlDocument serialized = new XmlDocument();
            serialized.LoadXml(text.ToString());
            return (XmlElement)parent.AppendChild(parent.OwnerDocument.ImportNode(serialized.DocumentElement, true));
        }

        internal XmlElement Find(Guid id)
        {
            return (XmlElement)Xml.SelectSingleNode("//*[@id='" + id + "']");
        }

        // the stored records of an entity whose fields equal every condition's value
        internal List<XmlElement> Select(string entityName, IDictionary<string, string> conditions)
        {
            return Xml.DocumentElement.SelectNodes(entityName).Cast<XmlElement>().Where(record => conditions.All(condition =>
                record[condition.Key] != null && String.Equals(record[condition.Key].InnerText, condition.Value, StringComparison.OrdinalIgnoreCase))).ToList();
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
