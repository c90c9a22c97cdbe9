using Microsoft.Crm.Sdk.Proxy;

namespace dbPopulator 
{
	/// <summary>
	/// Provides discount format template functionality.
	/// Creates and configures an discount format proxy object.
	/// </summary>
	public class CrmDiscountTemplate : CrmEntityTemplate 
	{
		/// <summary>
		/// Parsed by LoadXml in the constructor and must stay well-formed. discounttypeid and both
		/// quantity fields are left empty in the template.
		/// </summary>
		private static string m_entityXmlString = @"<discount>
    			<discounttypeid></discounttypeid>
    			<lowquantity></lowquantity>
    			<highquantity></highquantity>
    			<percentage>replace(randomnumber,5,10)</percentage>
    		</discount>";

		/// <summary>
		/// Constructor.  Instantiates the proxy discount object.
		/// </summary>
		public CrmDiscountTemplate()
		{
			// This call is not wrapped in a try, so a malformed template throws XmlException here.
			m_entityXml.LoadXml(m_entityXmlString);
			discount m_discount = new discount();
			m_type = m_discount.GetType();
			m_entityType = EntityName.discount.ToString();
		}

		/// <summary>
		/// Returns a BusinessEntity object, which an be used to call create.
		/// </summary>
		public override BusinessEntity GetBusinessEntity()
		{
			// Returns a new empty instance on each call.
			BusinessEntity entity = new discount();
			return entity;
		}



	}
}
