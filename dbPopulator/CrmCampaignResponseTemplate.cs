using Microsoft.Crm.Sdk.Proxy;

namespace dbPopulator 
{
	/// <summary>
	/// Provides campaign response template functionality.
	/// Creates and configures an campaign response proxy object.
	/// </summary>
	public class CrmCampaignResponseTemplate : CrmEntityTemplate 
	{
		/// <summary>
		/// Parsed by LoadXml in the constructor and must stay well-formed; responsecode is a
		/// literal 1 for every response.
		/// </summary>
		private static string m_entityXmlString = @"<campaignresponse>
    			<regardingobjectid></regardingobjectid>
				<ownerid>replace(owneridreplace)</ownerid>
    			<subject>replace(randomsubject)</subject>
				<description>replace(randomdescription,5)</description>
				<responsecode>1</responsecode>
    		</campaignresponse>";

		/// <summary>
		/// Constructor.  Instantiates the proxy campaignresponse object.
		/// </summary>
		public CrmCampaignResponseTemplate()
		{
			// This call is not wrapped in a try, so a malformed template throws XmlException here.
			m_entityXml.LoadXml(m_entityXmlString);
			campaignresponse m_campaignresponse = new campaignresponse();
			m_type = m_campaignresponse.GetType();
			m_entityType = EntityName.campaignresponse.ToString();
		}

		/// <summary>
		/// Returns a BusinessEntity object, which an be used to call create.
		/// </summary>
		public override BusinessEntity GetBusinessEntity()
		{
			// Returns a new empty instance on each call.
			BusinessEntity entity = new campaignresponse();
			return entity;
		}
	}
}
