using Microsoft.Crm.Sdk.Proxy;

namespace dbPopulator 
{
	/// <summary>
	/// Provides annotation template functionality.
	/// Creates and configures an annotation proxy object.
	/// </summary>
	public class CrmAnnotationTemplate : CrmEntityTemplate 
	{
		/// <summary>
		/// Parsed by LoadXml in the constructor and must stay well-formed XML; isdocument is a
		/// literal 0 for every annotation.
		/// </summary>
		private static string m_entityXmlString = @"<annotation>
    			<isdocument>0</isdocument>
    			<objecttypecode></objecttypecode>
    			<subject>replace(randomsubject)</subject>
    			<ownerid>replace(owneridreplace)</ownerid>
    			<notetext>replace(randomtext,1)</notetext>
    		</annotation>";

		/// <summary>
		/// Constructor.  Instantiates the proxy annotation object.
		/// </summary>
		public CrmAnnotationTemplate()
		{
			// This call is not wrapped in a try, so a malformed template throws XmlException here.
			m_entityXml.LoadXml(m_entityXmlString);
			annotation m_annotation = new annotation();
			m_type = m_annotation.GetType();
			m_entityType = EntityName.annotation.ToString();
		}

		/// <summary>
		/// Returns a BusinessEntity object, which an be used to call create.
		/// </summary>
		public override BusinessEntity GetBusinessEntity()
		{
			// Returns a new empty instance on each call.
			BusinessEntity entity = new annotation();
			return entity;
		}
	}
}
