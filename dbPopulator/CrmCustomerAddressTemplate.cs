using Microsoft.Crm.Sdk.Proxy;

namespace dbPopulator 
{
	/// <summary>
	/// Provides customer address template functionality.
	/// Creates and configures an customer address proxy object.
	/// </summary>
	public class CrmCustomerAddressTemplate : CrmEntityTemplate 
	{
		/// <summary>
		/// Parsed by LoadXml in the constructor and must stay well-formed. In the name element, the
		/// plus sign is literal text inside the verbatim string, not C# concatenation.
		/// </summary>
		private static string m_entityXmlString = @"<customeraddress>
    			<parentid></parentid>
    			<objecttypecode></objecttypecode>
    			<name>Customer Address + replace(getnextnumber)</name>
    			<line1>replace(randomaddressline1)</line1>
				<line2></line2>
				<line3></line3>
    			<city>replace(randomcity)</city>
                <country>replace(randomcountry)</country>
                <stateorprovince>replace(randomstate)</stateorprovince>
    			<stateorprovince>replace(randomstate)</stateorprovince>
    			<postalcode>replace(randomnumber,10000,99999)</postalcode>
    			<telephone1>replace(randomphone)</telephone1>
    			<fax>replace(randomphone)</fax>
    		</customeraddress>";

		/// <summary>
		/// Constructor.  Instantiates the proxy customeraddress object.
		/// </summary>
		public CrmCustomerAddressTemplate()
		{
			// This call is not wrapped in a try, so a malformed template throws XmlException here.
			m_entityXml.LoadXml(m_entityXmlString);
			customeraddress m_customeraddress = new customeraddress();
			m_type = m_customeraddress.GetType();
			m_entityType = EntityName.customeraddress.ToString();
		}

		/// <summary>
		/// Returns a BusinessEntity object, which an be used to call create.
		/// </summary>
		public override BusinessEntity GetBusinessEntity()
		{
			// Returns a new empty instance on each call.
			BusinessEntity entity = new customeraddress();
			return entity;
		}
	}
}
