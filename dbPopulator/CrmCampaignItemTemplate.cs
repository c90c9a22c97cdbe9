using System;
using System.Xml;
using Microsoft.Crm.Sdk.Proxy;

namespace dbPopulator 
{	
	/// <summary>
	/// Provides campaign item template functionality.
	/// Creates and configures an campaign item proxy object.
	/// </summary>
	public class CrmCampaignItemTemplate : CrmEntityTemplate 
	{
		/// <summary>
		/// Fields an instance may fill. entityname is kept off the entity and sent as the request's
		/// item type.
		/// </summary>
		private static string m_entityXmlString = @"<campaignitem>
    			<campaignid></campaignid>
				<entityid></entityid>
    			<entityname></entityname>
    		</campaignitem>";

		/// <summary>
		/// Constructor.  Instantiates the proxy campaignitem object.
		/// </summary>
		public CrmCampaignItemTemplate()
		{
			// AddAttribute reflects over the proxy type set here.
			m_entityXml.LoadXml(m_entityXmlString);
			campaignitem m_campaignitem = new campaignitem();
			m_type = m_campaignitem.GetType();
			m_entityType = EntityName.campaignitem.ToString();
		}

		/// <summary>
		/// Returns a BusinessEntity object, which an be used to call create.
		/// </summary>
		public override BusinessEntity GetBusinessEntity()
		{
			BusinessEntity entity = new campaignitem();
			return entity;
		}
		
		/// <summary>
		/// Unlike the base, this adds the item to the campaign with AddItemCampaignRequest. Returns
		/// the new campaign item id, or null if any step fails.
		/// </summary>
		public override string CreateEntity(XmlDocument instanceXML,CrmService webService, BusinessEntity m_entity, DbPopulator dbPopulator)
		{
			bool QuietMode = dbPopulator.QuietMode;

			int i;
			for(i=0; i<instanceXML.DocumentElement.ChildNodes.Count; i++)
			{
				XmlNode ParameterNode = instanceXML.DocumentElement.ChildNodes[i];
				
				// if there's a value, try to supply it
				if( ParameterNode.InnerText != "" )
				{
					try 
					{
						// make sure we're not trying to apply the entity name
						if( ParameterNode.Name.ToLower() != "entityname" )
						{
							AddAttribute( ParameterNode.Name, ref m_entity, ParameterNode.InnerText );					
						}
					}
					catch( Exception e )
					{
						string error = String.Format("[{0}]WARNING:  {1}\r\n", System.Threading.Thread.CurrentThread.GetHashCode(), e.Message); 
						error += "Skipping entering the value of the parameter\r\n";
						error += e.ToString();
						// log exeption and move on
						FileWriter.Instance.WriteToFile(error);
					}
				}
			} // ends looping through parameter nodes
				
			try
			{
				AddItemCampaignRequest ensureCreated = new AddItemCampaignRequest();
				// Both entityid and campaignid are required. An unset field makes Value throw, and
				// the general catch then returns null.
				ensureCreated.EntityId = ((campaignitem)m_entity).entityid.Value;
				ensureCreated.CampaignId = ((campaignitem)m_entity).campaignid.Value;
				XmlNode entityNameNode = instanceXML.DocumentElement.SelectSingleNode("entityname");
				// Matched case-insensitively against EntityName. Unknown text throws and also
				// yields null.
				ensureCreated.EntityName = (EntityName) Enum.Parse( typeof(EntityName), entityNameNode.InnerText, true);
					
				// Execute the request.
				Response response = webService.Execute( ensureCreated );
					
				// Retrieve the response.
				AddItemCampaignResponse addResponse = response as AddItemCampaignResponse;
					
				// Access the entity id from the response.
				string strEntityId = addResponse.CampaignItemId.ToString();
					
				if( !QuietMode ) Console.WriteLine("Campaign Item with id = {0} created",strEntityId);
					
				return strEntityId;
									
			} //ends try
			catch (System.Web.Services.Protocols.SoapException e)
			{
				string soapError = string.Format("{0}\r\n",e.ToString());
				soapError += string.Format("Soap Exception Detail:{0}", e.Detail.InnerXml);

				// this may not have been fatal.  It may have been a duplicate campaign item error
				// continue, but log the exception
				FileWriter.Instance.WriteToFile(soapError);
				// Only the log records this fault; the caller gets null and no id.
				return null;
			}
			catch (System.Exception e)
			{
				string error = String.Format("[{0}]WARNING:  Unable to create crm entity.  Continuing, using null for child object's parentId\r\n", System.Threading.Thread.CurrentThread.GetHashCode()); 
				error += String.Format("[{0}]WARNING:  {1}", System.Threading.Thread.CurrentThread.GetHashCode(), instanceXML.InnerXml); 
				error += String.Format("[{0}]WARNING:  {1}", System.Threading.Thread.CurrentThread.GetHashCode(), e.Message); 
				error += e.ToString();
				// this is not fatal.  we'll use null for the parent id.
				// log exeption and move on
				FileWriter.Instance.WriteToFile(error);

				return null;
			}
		}
	}
}
