using Microsoft.Crm.Sdk.Proxy;

namespace dbPopulator 
{
	/// <summary>
	/// Provides campaign template functionality.
	/// Creates and configures an campaign proxy object.
	/// </summary>
	public class CrmCampaignTemplate : CrmEntityTemplate 
	{
		/// <summary>
		/// Parsed by LoadXml in the constructor and must stay well-formed. statuscode 1 and
		/// expectedresponse 100 are the same for every campaign.
		/// </summary>
		private static string m_entityXmlString = @"<campaign>
    			<name>replace(randomcampaign)</name>
				<ownerid>replace(owneridreplace)</ownerid>
    			<statuscode>1</statuscode>
				<expectedresponse>100</expectedresponse>
				<description>replace(randomdescription,5)</description>
				<createdon>replace(randomdate,-60.0)</createdon>
				<modifiedon>replace(randomdate,-30.0)</modifiedon>			
    		</campaign>";

		/// <summary>
		/// Constructor.  Instantiates the proxy campaign object.
		/// </summary>
		public CrmCampaignTemplate()
		{
			// This call is not wrapped in a try, so a malformed template throws XmlException here.
			m_entityXml.LoadXml(m_entityXmlString);
			campaign m_campaign = new campaign();
			m_type = m_campaign.GetType();
			m_entityType = EntityName.campaign.ToString();
		}

		/// <summary>
		/// Returns a BusinessEntity object, which an be used to call create.
		/// </summary>
		public override BusinessEntity GetBusinessEntity()
		{
			// Returns a new empty instance on each call.
			BusinessEntity entity = new campaign();
			return entity;
		}
	}
}
