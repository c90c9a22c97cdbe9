using System;
using System.Globalization;
using System.Reflection;
using System.Xml;
using Microsoft.Crm.Sdk.Proxy;

namespace dbPopulator
{
	/// <summary>
	/// Base of the entity templates: holds a template's XML, its proxy type and entity name, and creates a
	/// record from an instance of that XML.
	/// </summary>
	public abstract class CrmEntityTemplate
	{
		/// <summary>
		/// Holds the template XML that each subclass constructor loads.
		/// </summary>
		protected internal XmlDocument m_entityXml = new XmlDocument();
		/// <summary>
		/// Proxy type whose public fields AddAttribute sets by name. Every subclass must set it in
		/// its constructor.
		/// </summary>
		protected Type m_type;
		protected internal string m_entityType;

		/// <summary>
		/// Returns a BusinessEntity object, which an be used to call create.
		/// </summary>
		public abstract BusinessEntity GetBusinessEntity();

		/// <summary>
		/// Sets each non-empty field of the instance on the entity and creates it. Returns its id, or null.
		/// </summary>
		public virtual string CreateEntity(XmlDocument instanceXML, CrmService webService, BusinessEntity m_entity, DbPopulator dbPopulator)
		{
			// Element names must match proxy field names exactly, because GetField is
			// case-sensitive. Empty elements are skipped. A field that fails to set is logged, and
			// the remaining fields are still applied.
			foreach (XmlNode ParameterNode in instanceXML.DocumentElement.ChildNodes)
			{
				// if there's a value, try to supply it
				if( ParameterNode.InnerText != "" )
				{
					try
					{
						AddAttribute( ParameterNode.Name, ref m_entity, ParameterNode.InnerText );
					}
					catch( Exception e )
					{
						// The thread hash code tags each log line, so lines written by different
						// threads can be told apart.
						string error = String.Format("[{0}]WARNING:  {1}\r\n", System.Threading.Thread.CurrentThread.GetHashCode(), e.Message);
						error += "Skipping entering the value of the parameter\r\n";
						error += e.ToString();
						// log exeption and move on
						FileWriter.Instance.WriteToFile(error);
					}
				}
			}

			try
			{
				// The record is created even if some fields were skipped above.
				string strEntityId = webService.Create( m_entity ).ToString();
				if( !dbPopulator.QuietMode ) Console.WriteLine("{0} with id = {1} created", m_entityType, strEntityId);
				return strEntityId;
			}
			catch (System.Web.Services.Protocols.SoapException e)
			{
				string soapError = string.Format("{0}\r\n",e.ToString());
				soapError += string.Format("Soap Exception Detail: {0}\r\n",e.Detail.InnerXml);
				soapError += string.Format("XML : {0}\r\n",instanceXML.InnerXml);
				FileWriter.Instance.WriteToFile(soapError);
				return null;
			}
			catch (System.Exception e)
			{
				string error = String.Format("[{0}]WARNING:  Unable to create crm entity.  Continuing, using null for child object's parentId\r\n", System.Threading.Thread.CurrentThread.GetHashCode());
				error += String.Format("[{0}]WARNING:  {1}\r\n", System.Threading.Thread.CurrentThread.GetHashCode(), instanceXML.InnerXml);
				error += String.Format("[{0}]WARNING:  {1}\r\n", System.Threading.Thread.CurrentThread.GetHashCode(), e.Message);
				error += e.ToString();
				FileWriter.Instance.WriteToFile(error);
				return null;
			}
		}

		/// <summary>
		/// Called with the id of each record created; does nothing unless a template needs more than Create.
		/// </summary>
		public virtual void CallPostCreate(string entityId, XmlDocument instanceXML, CrmService webService, DbPopulator dbPopulator)
		{
		}

		/// <summary>
		/// Sets the field of that name on the entity: a string as it is, a CRM type with its Value parsed
		/// from the text (booleans written 0/1, lookups, owners and keys as a Guid).
		/// </summary>
		protected void AddAttribute(string name, ref BusinessEntity entity, string value)
		{
			FieldInfo field = m_type.GetField(name);
			if (field == null)
			{
				throw new ArgumentException(String.Format("{0} has no field {1}", m_entityType, name));
			}
			if (field.FieldType == typeof(string))
			{
				field.SetValue(entity, value);
				return;
			}
			// The CRM wrapper type needs a public parameterless constructor and a public Value
			// field. Without them this throws, and the caller skips the field.
			object crmValue = Activator.CreateInstance(field.FieldType);
			FieldInfo valueField = field.FieldType.GetField("Value");
			Type valueType = valueField.FieldType;
			if (valueType == typeof(Guid))
			{
				valueField.SetValue(crmValue, new Guid(value));
			}
			else if (valueType == typeof(bool))
			{
				// "1" gives true and "0" gives false. Other text goes to Boolean.Parse, so "True"
				// works but "yes" throws.
				valueField.SetValue(crmValue, value == "1" || (value != "0" && Boolean.Parse(value)));
			}
			else
			{
				// Uses the invariant culture, so "12.5" parses the same on any machine locale.
				valueField.SetValue(crmValue, Convert.ChangeType(value, valueType, CultureInfo.InvariantCulture));
			}
			field.SetValue(entity, crmValue);
		}
	}
}
