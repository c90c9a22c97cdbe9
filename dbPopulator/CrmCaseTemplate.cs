using Microsoft.Crm.Sdk.Proxy;

namespace dbPopulator 
{
	/// <summary>
	/// Provides case template functionality.
	/// Creates and configures an case proxy object.
	/// </summary>
	public class CrmCaseTemplate : CrmEntityTemplate 
	{
		/// <summary>
		/// Parsed by LoadXml in the constructor and must stay well-formed. statuscode 1 and
		/// statecode Active are literals, so every case starts with the same values.
		/// </summary>
		private static string m_entityXmlString = @"<incident>
    			<title>replace(randomsubject)</title>
    			<casetypecode>replace(randomnumber,1,3)</casetypecode>
    			<caseorigincode>replace(randomnumber,1,3)</caseorigincode>
    			<customersatisfactioncode>replace(randomnumber,1,5)</customersatisfactioncode>
    			<ownerid>replace(owneridreplace)</ownerid>
    			<statuscode>1</statuscode>
				<statecode>Active</statecode>
    			<prioritycode>replace(randomnumber,1,3)</prioritycode>
    			<followupby>replace(randomtime)</followupby>
    			<productid></productid>
    		</incident>";

		/// <summary>
		/// Constructor.  Instantiates the proxy case object.
		/// </summary>
		public CrmCaseTemplate()
		{
			// This call is not wrapped in a try, so a malformed template throws XmlException here.
			m_entityXml.LoadXml(m_entityXmlString);
			// A throwaway instance supplies the runtime type, the same as typeof(incident).
			incident m_case = new incident();
			m_type = m_case.GetType();
			m_entityType = EntityName.incident.ToString();
		}

		/// <summary>
		/// Returns a BusinessEntity object, which an be used to call create.
		/// </summary>
		public override BusinessEntity GetBusinessEntity()
		{
			// Returns a new empty instance on each call.
			BusinessEntity entity = new incident();
			return entity;
		}
	}
}
