/*
 * Describes a random contact record as an XML template of contact attributes, most of them filled
 * by replace(...) tokens for names, job title, phones, email and one address. The template is tied
 * to the contact proxy type and entity name. It follows the same constructor and GetBusinessEntity
 * pattern as the account template.
 */
using Microsoft.Crm.Sdk.Proxy;

namespace dbPopulator 
{
	/// <summary>
	/// Provides contact template functionality.
	/// Creates and configures a contact proxy object.
	/// </summary>
	public class CrmContactTemplate : CrmEntityTemplate 
	{
		/// <summary>
		/// Postal codes come from replace(randomnumber,10000,99999), and the do-not flags and the
		/// credit hold are fixed at 0.
		/// </summary>
		private static string m_entityXmlString = @"<contact>
    			<firstname>replace(randomfirstname)</firstname>
    			<middlename></middlename>
    			<lastname>replace(randomlastname)</lastname>
    			<jobtitle>replace(randomjobtitle)</jobtitle>
    			<ownerid>replace(owneridreplace)</ownerid>
    			<creditonhold>0</creditonhold>
    			<preferredcontactmethodcode>1</preferredcontactmethodcode>
    			<emailaddress1>replace(randomemail)</emailaddress1>
    			<donotemail>0</donotemail>
    			<donotphone>0</donotphone>
    			<donotfax>0</donotfax>
    			<donotpostalmail>0</donotpostalmail>
                <mobilephone>replace(randomphone)</mobilephone>
                <telephone1>replace(randomphone)</telephone1>
                <telephone2>replace(randomphone)</telephone2>
                <fax>replace(randomphone)</fax>
                <address1_line1>replace(randomaddressline1)</address1_line1>
                <address1_city>replace(randomcity)</address1_city>
                <address1_stateorprovince>replace(randomstate)</address1_stateorprovince>
                <address1_country>replace(randomcountry)</address1_country>
                <address1_postalcode>replace(randomnumber,10000,99999)</address1_postalcode>
                <address1_telephone1>replace(randomphone)</address1_telephone1>
                <address1_name>First Contact Address</address1_name>
    		</contact>";

		/// <summary>
		/// Constructor.  Instantiates the proxy contact object.
		/// </summary>
		public CrmContactTemplate()
		{
			// There is no try block here, so template text that is not well formed throws from the
			// constructor.
			m_entityXml.LoadXml(m_entityXmlString);
			contact m_contact = new contact();
			m_type = m_contact.GetType();
			// Gives "contact", matching the template's root element.
			m_entityType = EntityName.contact.ToString();
		}

		/// <summary>
		/// Returns a BusinessEntity object, which an be used to call create.
		/// </summary>
		public override BusinessEntity GetBusinessEntity()
		{
			// A fresh, empty contact is returned on each call.
			BusinessEntity entity = new contact();
			return entity;
		}
	}
}
