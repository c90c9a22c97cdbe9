using Microsoft.Crm.Sdk.Proxy;

namespace dbPopulator 
{
	/// <summary>
	/// Provides discount type template functionality.
	/// Creates and configures an discount type proxy object.
	/// </summary>
	public class CrmDiscountTypeTemplate : CrmEntityTemplate 
	{
		/// <summary>
		/// Parsed by LoadXml in the constructor and must stay well-formed; isamounttype is a
		/// literal 0 for every discount type.
		/// </summary>
		private static string m_entityXmlString = @"<discounttype>
    			<name>replace(randomdiscountlist)</name>
    			<isamounttype>0</isamounttype>
    		</discounttype>";

		/// <summary>
		/// Constructor.  Instantiates the proxy discounttype object.
		/// </summary>
		public CrmDiscountTypeTemplate()
		{
			// This call is not wrapped in a try, so a malformed template throws XmlException here.
			m_entityXml.LoadXml(m_entityXmlString);
			discounttype m_discounttype = new discounttype();
			m_type = m_discounttype.GetType();
			m_entityType = EntityName.discounttype.ToString();
		}

		/// <summary>
		/// Returns a BusinessEntity object, which an be used to call create.
		/// </summary>
		public override BusinessEntity GetBusinessEntity()
		{
			// Returns a new empty instance on each call.
			BusinessEntity entity = new discounttype();
			return entity;
		}
	}
}
