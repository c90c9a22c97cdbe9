/*
 * Describes how to build a random account record: an XML template whose elements name account
 * attributes, many filled with replace(...) tokens such as replace(randomphone) or
 * replace(randomnumber,10000,99999). The constructor copies the template into the inherited
 * m_entityXml and sets the inherited m_type and m_entityType fields. GetBusinessEntity hands back
 * an empty account for each create.
 */
using Microsoft.Crm.Sdk.Proxy;

namespace dbPopulator 
{   
	/// <summary>
	/// Provides account template functionality.
	/// Creates and configures an account proxy object.
	/// </summary>
	public class CrmAccountTemplate : CrmEntityTemplate 
	{
		/// <summary>
		/// Static, so one copy serves every instance; the root element is account, which matches
		/// the m_entityType string, and elements with empty text or fixed values such as 0 or 1
		/// carry no token.
		/// </summary>
		private static string m_entityXmlString = @"<account>
    			<ownerid>replace(owneridreplace)</ownerid>
    			<name>replace(randomname)</name>
    			<telephone1>replace(randomphone)</telephone1>
    			<telephone2>replace(randomphone)</telephone2>
    			<websiteurl>replace(randomurl)</websiteurl>
    			<emailaddress1>replace(randomemail)</emailaddress1>
    			<numberofemployees>replace(randomnumber)</numberofemployees>
    			<description>replace(randomdescription,5)</description>
    			<industrycode></industrycode>
    			<customertypecode></customertypecode>
    			<accountcategorycode ></accountcategorycode>
    			<territorycode ></territorycode>
    			<accountratingcode ></accountratingcode>
    			<preferredcontactmethodcode >1</preferredcontactmethodcode>
    			<ownershipcode></ownershipcode>
				<creditonhold>0</creditonhold>
    			<donotemail>0</donotemail>
    			<donotphone>0</donotphone>
    			<ownershipcode></ownershipcode>
    			<donotfax>0</donotfax>
    			<donotpostalmail>0</donotpostalmail>
                <address1_line1>replace(randomaddressline1)</address1_line1>
                <address1_city>replace(randomcity)</address1_city>
                <address1_stateorprovince>replace(randomstate)</address1_stateorprovince>
                <address1_country>replace(randomcountry)</address1_country>
                <address1_postalcode>replace(randomnumber,10000,99999)</address1_postalcode>
                <address1_telephone1>replace(randomphone)</address1_telephone1>
                <address1_name>First Account Address</address1_name>
    		</account>";

		/// <summary>
		/// Constructor.  Instantiates the proxy account object.
		/// </summary>
		public CrmAccountTemplate()
		{
			// LoadXml parses the template on every construction; this constructor has no try
			// block, so text that is not well formed throws XmlException out of it.
			m_entityXml.LoadXml(m_entityXmlString);
			account m_account = new account();
			// The account instance is made only to obtain its runtime type for m_type.
			m_type = m_account.GetType();
			// EntityName.account.ToString() gives "account", the same name as the template's root
			// element.
			m_entityType = EntityName.account.ToString();
		}

		/// <summary>
		/// Returns a BusinessEntity object, which an be used to call create.
		/// </summary>
		public override BusinessEntity GetBusinessEntity()
		{
			// Each call returns a new, empty account, so no two creates share one entity.
			BusinessEntity entity = new account();
			return entity;
		}
	}
}
