using Microsoft.Crm.Sdk.Proxy;

namespace dbPopulator 
{
	/// <summary>
	/// Provides campaign activity template functionality.
	/// Creates and configures an campaign activity proxy object.
	/// </summary>
	public class CrmCampaignActivityTemplate : CrmEntityTemplate 
	{
		/// <summary>
		/// Parsed by LoadXml in the constructor and must stay well-formed. regardingobjectid is
		/// left empty here, and channeltypecode carries the arguments 1 and 3 inside its token.
		/// </summary>
		private static string m_entityXmlString = @"<campaignactivity>
    			<regardingobjectid></regardingobjectid>
				<ownerid>replace(owneridreplace)</ownerid>
    			<subject>replace(randomsubject)</subject>
				<description>replace(randomdescription)</description>
				<channeltypecode>replace(randomnumber,1,3)</channeltypecode>
    		</campaignactivity>";

		/// <summary>
		/// Constructor.  Instantiates the proxy campaignactivity object.
		/// </summary>
		public CrmCampaignActivityTemplate()
		{
			// This call is not wrapped in a try, so a malformed template throws XmlException here.
			m_entityXml.LoadXml(m_entityXmlString);
			campaignactivity m_campaignactivity = new campaignactivity();
			m_type = m_campaignactivity.GetType();
			m_entityType = EntityName.campaignactivity.ToString();
		}

		/// <summary>
		/// Returns a BusinessEntity object, which an be used to call create.
		/// </summary>
		public override BusinessEntity GetBusinessEntity()
		{
			// Returns a new empty instance on each call.
			BusinessEntity entity = new campaignactivity();
			return entity;
		}
	}
}
