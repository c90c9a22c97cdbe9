using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Web.Services.Protocols;
using System.Xml;
using Microsoft.Crm.Sdk;
using Microsoft.Crm.Sdk.Proxy;

namespace dbPopulator
{
	/// <summary>
	/// dbPopulator's start: fills a CRM organization with the records that a data file asks for, each made
	/// from its entity template.
	/// </summary>
	public class DbPopulator
	{
		private XmlDocument m_data = new XmlDocument();
		private CrmService m_crmService;
		private ReplacementFunctions m_replacementFunctions;
		private Dictionary<string, CrmEntityTemplate> m_templates = new Dictionary<string, CrmEntityTemplate>();
		private bool m_quietMode;
		private Guid m_userId;
		private Guid m_organizationId;

		public bool QuietMode{
			get{return m_quietMode;}
		}
		public Guid UserId{
			get{return m_userId;}
		}
		public Guid OrganizationId{
			get{return m_organizationId;}
		}

		//dbPopulator [data file]
		static int Main(string[] args)
		{
			if (args.Length == 0 || args[0] == "/?")
			{
				Console.WriteLine("Usage: dbPopulator [data file]");
				return 1;
			}
			// Exit code 0 means only that WhoAmI succeeded. Skipped entities still give 0, and
			// exceptions other than SoapException end the process.
			return new DbPopulator(args[0]).Populate() ? 0 : 1;
		}

		/// <summary>
		/// Reads the data file, whose root element holds the connection, and creates the service object.
		/// </summary>
		public DbPopulator(string dataFileName)
		{
			// A missing or malformed data file throws here, before any connection settings are
			// read.
			m_data.Load(dataFileName);
			XmlElement connection = m_data.DocumentElement;
			m_quietMode = connection.GetAttribute("quiet") == "true";

			NetworkCredential netcrd = new NetworkCredential(connection.GetAttribute("username"), connection.GetAttribute("password"), connection.GetAttribute("domain"));
			m_crmService = new CrmService();
			m_crmService.Credentials = netcrd;
			m_crmService.UnsafeAuthenticatedConnectionSharing = true;
			m_crmService.ConnectionGroupName = netcrd.Domain + "\\" + netcrd.UserName;
			m_crmService.Url = "http://" + connection.GetAttribute("webserver") + "/MSCRMServices/2007/CRMService.asmx";

			CrmAuthenticationToken token = new CrmAuthenticationToken();
			token.OrganizationName = connection.GetAttribute("organization");
			token.AuthenticationType = 0;
			m_crmService.CrmAuthenticationTokenValue = token;
			// The timeout is in milliseconds, so 1000000 is about 16.7 minutes per call.
			m_crmService.Timeout = 1000000;

			// Every CrmEntityTemplate subclass needs a public parameterless constructor, or
			// CreateInstance throws. Two templates with the same m_entityType leave only the last
			// one found.
			foreach (Type type in Assembly.GetExecutingAssembly().GetTypes())
			{
				if (type.IsSubclassOf(typeof(CrmEntityTemplate)))
				{
					CrmEntityTemplate template = (CrmEntityTemplate)Activator.CreateInstance(type);
					m_templates[template.m_entityType] = template;
				}
			}
			m_replacementFunctions = new ReplacementFunctions(this);
		}

		/// <summary>
		/// Asks who the caller is, then creates the records of each element under the data file's root.
		/// </summary>
		public bool Populate()
		{
			try
			{
				// This must run before any record is created. owneridreplace and
				// organizationidreplace read these ids, which otherwise still hold their default.
				WhoAmIResponse whoAmI = (WhoAmIResponse)m_crmService.Execute(new WhoAmIRequest());
				m_userId = whoAmI.UserId;
				m_organizationId = whoAmI.OrganizationId;
			}
			catch (SoapException se)
			{
				FileWriter.Instance.WriteToFile(String.Format("{0}\r\nSoap Exception Detail: {1}", se.ToString(), se.Detail.InnerXml));
				Console.WriteLine("WhoAmI failed: {0}", se.Message);
				return false;
			}
			// Only element children are read. Top-level entities have no parent id.
			foreach (XmlElement entityNode in m_data.DocumentElement.SelectNodes("*"))
			{
				CreateRecords(entityNode, null);
			}
			return true;
		}

		/// <summary>
		/// Creates count records of an element's entity, each followed by the child entities under it.
		/// </summary>
		/// <param name="parentId">id of the parent record, null at the root or when it wasn't created</param>
		private void CreateRecords(XmlElement entityNode, string parentId)
		{
			CrmEntityTemplate template;
			// The element name must equal a template's m_entityType exactly. An unknown element is
			// skipped along with everything nested in it.
			if (!m_templates.TryGetValue(entityNode.Name, out template))
			{
				FileWriter.Instance.WriteToFile(String.Format("No template for entity {0}, skipping it", entityNode.Name));
				return;
			}
			// the template with the element's fields and the parent's id, the same for each record
			XmlDocument entityXml = (XmlDocument)template.m_entityXml.Clone();
			foreach (XmlElement fieldNode in entityNode.SelectNodes("*"))
			{
				// Elements named like an entity type are child entities, not fields. So a field
				// cannot share its name with an entity type.
				if (!m_templates.ContainsKey(fieldNode.Name))
				{
					SetField(entityXml, fieldNode);
				}
			}
			if (entityNode.HasAttribute("parent"))
			{
				// The parent attribute names the field that takes the parent's id. If the parent
				// was not created, that field is set to empty text.
				XmlElement parentField = m_data.CreateElement(entityNode.GetAttribute("parent"));
				parentField.InnerText = parentId ?? "";
				SetField(entityXml, parentField);
			}

			// A missing count means 1. Zero or a negative count creates nothing, not even
			// children. Non-numeric text throws.
			int count = entityNode.HasAttribute("count") ? Int32.Parse(entityNode.GetAttribute("count")) : 1;
			for (int i = 0; i < count; i++)
			{
				// Each record gets a fresh copy, because FillReplacements overwrites the
				// replace(...) text. A shared copy would give every later record the first
				// record's values.
				XmlDocument instanceXML = (XmlDocument)entityXml.Clone();
				FillReplacements(instanceXML);

				string entityId = template.CreateEntity(instanceXML, m_crmService, template.GetBusinessEntity(), this);
				if (entityId != null)
				{
					// Children are still created when this returns null, but with a null parent
					// id.
					template.CallPostCreate(entityId, instanceXML, m_crmService, this);
				}
				// Children repeat for every parent record. count 3 with a child count 2 gives 6
				// child records.
				foreach (XmlElement childNode in entityNode.SelectNodes("*"))
				{
					if (m_templates.ContainsKey(childNode.Name))
					{
						CreateRecords(childNode, entityId);
					}
				}
			}
		}

		/// <summary>
		/// Replaces the template's element of the field's name with it, or adds it when the template has
		/// none. Every property element is added.
		/// </summary>
		private static void SetField(XmlDocument instanceXML, XmlElement fieldNode)
		{
			// The indexer finds only the first child element of that name.
			XmlNode templateNode = instanceXML.DocumentElement[fieldNode.Name];
			if (templateNode != null && fieldNode.Name != "property")
			{
				templateNode.InnerText = fieldNode.InnerText;
			}
			else
			{
				// ImportNode is needed because fieldNode belongs to another document.
				instanceXML.DocumentElement.AppendChild(instanceXML.ImportNode(fieldNode, true));
			}
		}

		/// <summary>
		/// Fills each text node holding replace(...), then each holding repfiltered(...), whose filter may
		/// read a field that the first pass filled.
		/// </summary>
		private void FillReplacements(XmlDocument instanceXML)
		{
			foreach (string function in new string[] { "replace(", "repfiltered(" })
			{
				// ToList takes a snapshot before Replace alters the matched text nodes during the
				// loop.
				foreach (XmlNode textNode in instanceXML.SelectNodes("//text()[contains(., '" + function + "')]").Cast<XmlNode>().ToList())
				{
					RFData rfData = new RFData();
					if (function == "replace(")
					{
						rfData.CreateData(textNode);
					}
					else
					{
						rfData.CreateDataFiltered(textNode, instanceXML.DocumentElement);
					}
					rfData.Replace(m_replacementFunctions);
				}
			}
		}
	}
}
