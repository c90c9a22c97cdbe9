using Microsoft.Crm.Sdk.Proxy;

namespace dbPopulator 
{
	/// <summary>
	/// Provides competitor template functionality.
	/// Creates and configures an competitor proxy object.
	/// </summary>
	public class CrmCompetitorTemplate : CrmEntityTemplate 
	{
		/// <summary>
		/// Parsed by LoadXml in the constructor and must stay well-formed; name is the only field.
		/// </summary>
		private static string m_entityXmlString = @"<competitor>
    			<name>replace(randomfirstname)</name>    			
    		</competitor>";

		/// <summary>
		/// Constructor.  Instantiates the proxy competitor object.
		/// </summary>
		public CrmCompetitorTemplate()
		{
			// This call is not wrapped in a try, so a malformed template throws XmlException here.
			m_entityXml.LoadXml(m_entityXmlString);
			competitor m_competitor = new competitor();
			m_type = m_competitor.GetType();
			m_entityType = EntityName.competitor.ToString();
		}

		/// <summary>
		/// Returns a BusinessEntity object, which an be used to call create.
		/// </summary>
		public override BusinessEntity GetBusinessEntity()		
		{
			// Returns a new empty instance on each call.
			BusinessEntity entity = new competitor();
			return entity;
		}
	}
}
