/*
 * Builds random appointments from an XML template and, once an appointment exists, can move it to
 * the canceled or completed state when the instance XML asks for it. The constructor loads the
 * template and records the proxy type and entity name, and GetBusinessEntity supplies an empty
 * appointment. CallPostCreate takes the new record's id and the instance XML, and sends one
 * SetStateAppointmentRequest through the given CrmService for each statecode element it matches.
 * Its errors are written through FileWriter.Instance and are not rethrown.
 */
using System;
using System.Xml;
using Microsoft.Crm.Sdk.Proxy;

namespace dbPopulator 
{
	/// <summary>
	/// Provides appointment template functionality.
	/// Creates and configures an appointment proxy object.
	/// </summary>
	public class CrmAppointmentTemplate : CrmEntityTemplate 
	{
		/// <summary>
		/// The organizer and the owner both use the owneridreplace token; the duration is fixed at
		/// 30 minutes, while the start comes from replace(randomtime).
		/// </summary>
		private static string m_entityXmlString = @"<appointment>
    			<ownerid>replace(owneridreplace)</ownerid>
    			<description>replace(randomdescription,3)</description>
    			<requiredattendees></requiredattendees>
    			<organizer>replace(owneridreplace)</organizer>
    			<subcategory>replace(randomstring)</subcategory>
    			<prioritycode>1</prioritycode>
    			<scheduleddurationminutes>30</scheduleddurationminutes>
    			<scheduledstart>replace(randomtime)</scheduledstart>
    			<subject>replace(randomsubject)</subject>
    			<regardingobjectid></regardingobjectid>
    		</appointment>";

		public CrmAppointmentTemplate()
		{
			// A template that is not well formed is caught here and only its message is printed,
			// so construction goes on with whatever m_entityXml then holds.
			try
			{
				m_entityXml.LoadXml(m_entityXmlString);
			}
			catch( Exception e )
			{
				Console.WriteLine(e.Message);
			}
						
			Microsoft.Crm.Sdk.Proxy.appointment m_appointment = new Microsoft.Crm.Sdk.Proxy.appointment();
			m_type = m_appointment.GetType();
			m_entityType = EntityName.appointment.ToString();
		}

		/// <summary>
		/// Returns a BusinessEntity object, which an be used to call create.
		/// </summary>
		public override BusinessEntity GetBusinessEntity()
		{
			BusinessEntity entity = new appointment();
			return entity;
		}

		public override void CallPostCreate(string entityId, XmlDocument instanceXML, CrmService webService, DbPopulator dbPopulator)
		{	
			bool QuietMode = dbPopulator.QuietMode;
			
			string ownerName = instanceXML.DocumentElement.SelectSingleNode("ownerid").InnerText;

			try
			{
				//re-iterate through the parameters to apply the appointment state
				int i;
				// Every child of the root is scanned, so several statecode elements each send
				// their own request; because the try surrounds the whole loop, one failure ends
				// the scan.
				for(i=0; i<instanceXML.DocumentElement.ChildNodes.Count; i++)
				{
					XmlNode ParameterNode = instanceXML.DocumentElement.ChildNodes[i];
					if (ParameterNode.Name == "statecode")
					{
						// Matching ignores case, so "Cancel" and "CANCEL" both cancel, while any
						// other text, such as "active", leaves the appointment unchanged.
						if( ParameterNode.InnerText.ToLower() == "cancel" )
						{
							// create the request
							SetStateAppointmentRequest stateRequest = new SetStateAppointmentRequest();
							// new Guid throws if entityId is not a GUID string; that exception
							// reaches the general catch below and is logged.
							stateRequest.EntityId = new Guid(entityId);
							stateRequest.AppointmentState = AppointmentState.Canceled;
							stateRequest.AppointmentStatus = -1; // use default
							
							// execute the request
							webService.Execute(stateRequest);
							if( !QuietMode ) Console.WriteLine("Appointment with id = {0} updated successfully to cancel state",entityId);
						}
						else if( ParameterNode.InnerText.ToLower() == "complete" )
						{
							// create the request
							SetStateAppointmentRequest stateRequest = new SetStateAppointmentRequest();
							stateRequest.EntityId = new Guid(entityId);
							stateRequest.AppointmentState = AppointmentState.Completed;
							stateRequest.AppointmentStatus = -1; // use default
							
							// execute the request
							webService.Execute(stateRequest);
							if( !QuietMode ) Console.WriteLine("Appointment with id = {0} updated successfully to complete state",entityId);
						}
					}
				} // ends looping through parameter nodes

			} //ends try
			catch (System.Web.Services.Protocols.SoapException e)
			{
				// Server-side faults are logged with the SOAP detail and the full instance XML,
				// which together identify the appointment that failed.
				string errorString = String.Format("{0}\r\n",e.ToString());
				errorString += String.Format("Soap Exception Detail: {0}\r\n",e.Detail.InnerXml);
				errorString += String.Format("XML : {0}\r\n",instanceXML.InnerXml);
				
				FileWriter.Instance.WriteToFile(errorString);
			}
			catch (System.Exception e)
			{				   
				// Each line is prefixed with the current thread's hash code, which tells entries
				// written by different threads apart.
				string errorString = String.Format("[{0}]WARNING:  Unable to create crm entity.  Continuing, using null for child object's parentId\r\n", System.Threading.Thread.CurrentThread.GetHashCode());
				errorString += String.Format("[{0}]WARNING:  {1}\r\n", System.Threading.Thread.CurrentThread.GetHashCode(), instanceXML.InnerXml);
				errorString += String.Format("[{0}]WARNING:  {1}\r\n", System.Threading.Thread.CurrentThread.GetHashCode(), e.Message);
				errorString += e.ToString();

				FileWriter.Instance.WriteToFile(errorString);
			}
		}
	}
}
