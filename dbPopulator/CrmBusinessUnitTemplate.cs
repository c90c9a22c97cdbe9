using Microsoft.Crm.Sdk.Proxy;

namespace dbPopulator 
{	
	/// <summary>
	/// Provides business unit template functionality.
	/// Creates and configures an business unit proxy object.
	/// </summary>
	public class CrmBusinessUnitTemplate : CrmEntityTemplate 
	{
		/// <summary>
		/// Parsed by LoadXml in the constructor and must stay well-formed XML; parentbusinessunitid
		/// is left empty in the template.
		/// </summary>
		private static string m_entityXmlString = @"<businessunit>
    			<name>replace(randomname)</name>
				<parentbusinessunitid></parentbusinessunitid>
				<emailaddress>replace(randomemail)</emailaddress>
    		</businessunit>";

		/// <summary>
		/// Constructor.  Instantiates the proxy businessunit object.
		/// </summary>
		public CrmBusinessUnitTemplate()
		{
			// This call is not wrapped in a try, so a malformed template throws XmlException here.
			m_entityXml.LoadXml(m_entityXmlString);
			businessunit m_businessunit = new businessunit();
			m_type = m_businessunit.GetType();
			m_entityType = EntityName.businessunit.ToString();
		}

		/// <summary>
		/// Returns a BusinessEntity object, which an be used to call create.
		/// </summary>
		public override BusinessEntity GetBusinessEntity()
		{
			// Returns a new empty instance on each call.
			BusinessEntity entity = new businessunit();
			return entity;
		}
	}
}
