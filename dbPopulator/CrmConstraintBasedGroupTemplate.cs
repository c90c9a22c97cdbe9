using Microsoft.Crm.Sdk.Proxy;

namespace dbPopulator 
{
	/// <summary>
	/// Provides constraint based group template functionality.
	/// Creates and configures an constraint based group proxy object.
	/// </summary>
	public class CrmConstraintBasedGroupTemplate : CrmEntityTemplate 
	{
		/// <summary>
		/// Parsed by LoadXml in the constructor and must stay well-formed; grouptypecode is a
		/// literal 0 for every group.
		/// </summary>
		private static string m_entityXmlString = @"<constraintbasedgroup>
				<name>replace(randomname)</name>
				<grouptypecode>0</grouptypecode>
			  </constraintbasedgroup>";

		/// <summary>
		/// Constructor.  Instantiates the proxy constraintbasedgroup object.
		/// </summary>
		public CrmConstraintBasedGroupTemplate()
		{
			// This call is not wrapped in a try, so a malformed template throws XmlException here.
			m_entityXml.LoadXml(m_entityXmlString);
			constraintbasedgroup m_constraintbasedgroup = new constraintbasedgroup();
			m_type = m_constraintbasedgroup.GetType();
			m_entityType = EntityName.constraintbasedgroup.ToString();
		}

		/// <summary>
		/// Returns a BusinessEntity object, which an be used to call create.
		/// </summary>
		public override BusinessEntity GetBusinessEntity()
		{
			// Returns a new empty instance on each call.
			BusinessEntity entity = new constraintbasedgroup();
			return entity;
		}
	}
}
