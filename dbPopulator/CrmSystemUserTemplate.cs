/*
 * Builds CRM system users from a fixed XML skeleton and, after each user exists, runs follow-up
 * steps driven by elements in that user's instance XML. The constructor loads the skeleton into
 * the inherited m_entityXml and records the systemuser Type and entity name. CallPostCreate runs
 * four stages in order, each only when its element is present: registering the principal in the
 * config database, setting the UI language, sending extra dynamic properties in one update, and
 * assigning a role found by name within the user's business unit. Errors caught inside the stages'
 * try blocks go to the shared FileWriter log so later stages still run, while parse errors outside
 * those blocks propagate and stop the remaining stages.
 */
using System;
using System.Xml;
using Microsoft.Crm.Authentication;
using Microsoft.Crm.BusinessEntities;
using Microsoft.Crm.Sdk.Proxy;

namespace dbPopulator
{
    public class CrmSystemUserTemplate : CrmEntityTemplate
    {
        /// <summary>
        /// Fills the inherited template fields: the skeleton XML, the runtime Type of systemuser (a
        /// throwaway instance exists only to call GetType) and the entity name string.
        /// </summary>
        public CrmSystemUserTemplate()
        {
            // m_entityXmlString is a static initializer, so it is already set when any instance
            // constructor runs.
            m_entityXml.LoadXml(m_entityXmlString);
            systemuser systemUser = new systemuser();
            m_type = systemUser.GetType();
            m_entityType = EntityName.systemuser.ToString();
        }

        /// <summary>
        /// Text such as replace(randomfirstname) is loaded verbatim into the document; domainname
        /// and businessunitid start empty.
        /// </summary>
        private static String m_entityXmlString = @"<systemuser>
    			<domainname></domainname>
				<firstname>replace(randomfirstname)</firstname>
				<lastname>replace(randomlastname)</lastname>
    			<businessunitid></businessunitid>
				<internalemailaddress>replace(randomemail)</internalemailaddress>
                <organizationid>replace(organizationidreplace)</organizationid>
    		</systemuser>";


        /// <summary>
        /// Returns a new, empty systemuser on every call, with no fields set.
        /// </summary>
        public override BusinessEntity GetBusinessEntity()
        {
            return new systemuser();
        }

        /// <summary>
        /// entityId must be a Guid string, because every stage that runs calls new Guid(entityId)
        /// and throws FormatException otherwise.
        /// </summary>
        public override void CallPostCreate(String entityId, XmlDocument instanceXML, CrmService webService, DbPopulator dbPopulator)
        {
            //Check if Passport User if yes then insert authID into the Config Db

            bool quietMode = dbPopulator.QuietMode;
            // Boolean.Parse accepts only "true" or "false" in any letter case, so a value such as
            // "1" throws here, outside any try block.
            if (instanceXML.DocumentElement.SelectSingleNode("passportuser") != null)
            {
                bool passport = Boolean.Parse(instanceXML.DocumentElement.SelectSingleNode("passportuser").InnerText);
                if (passport)
                {
                    // With a PUID element the principal is registered as "P:" plus its text; for
                    // example, PUID "ABC" yields authinfo "P:ABC".
                    if (instanceXML.DocumentElement.SelectSingleNode("PUID") != null)
                    {
                        Console.WriteLine("Calling AddPrincipalToConfigDb...");
                        Console.WriteLine("OrgId: " + dbPopulator.OrganizationId.ToString());
                        Console.WriteLine("systemuserid: " + entityId);
                        Console.WriteLine("authinfo: P:" + instanceXML.DocumentElement.SelectSingleNode("PUID").InnerText);
                        // An empty organization id is only logged; the config database call below
                        // is still made with Guid.Empty.
                        if (dbPopulator.OrganizationId.Equals(Guid.Empty))
                        {
                            FileWriter.Instance.WriteToFile("Organization Id is empty when calling AddPrincipalToConfigDb");
                        }
                        CrmPrincipal.AddPrincipalToConfigDB(dbPopulator.OrganizationId, new Guid(entityId),
                            "P:" + instanceXML.DocumentElement.SelectSingleNode("PUID").InnerText);
                    }
                    else
                    {
                        // Without a PUID, the Windows token is derived in steps: account name to
                        // SID bytes, SID to Guid, Guid back to SID bytes from the directory, then
                        // a SecurityIdentifier read from offset 0. A missing domainname element
                        // throws NullReferenceException here.
                        byte[] accountSid = SecurityUtils.GetSidFromAccount(instanceXML.DocumentElement.SelectSingleNode("domainname").InnerText); 
                        Guid sidGuid = SecurityUtils.GetGuidFromSid(accountSid); 
                        byte[] adSid = SecurityUtils.GetSidFromAD(sidGuid); 
                        System.Security.Principal.SecurityIdentifier security_Identifier = new System.Security.Principal.SecurityIdentifier(adSid, 0); 
                        string userToken = CrmWindowsIdentity.GetUserToken(security_Identifier); 
                        CrmPrincipal.AddPrincipalToConfigDB(dbPopulator.OrganizationId, new Guid(entityId), userToken); 
                    }
                    
                }
            }

            // Set the Language Settings
            if (instanceXML.DocumentElement.SelectSingleNode("uilanguageid") != null)
            {
                // int.Parse runs before the try block, so a non-numeric uilanguageid aborts this
                // and all later stages.
                int uilanguageid = int.Parse(instanceXML.DocumentElement.SelectSingleNode("uilanguageid").InnerText);
                // Only uilanguageid is set on the settings object; no other settings field is
                // assigned here.
                usersettings settings = new usersettings();
                settings.uilanguageid = new CrmNumber(uilanguageid);
                UpdateUserSettingsSystemUserRequest request = new UpdateUserSettingsSystemUserRequest();
                request.UserId = new Guid(entityId);
                request.Settings = settings;
                try
                {
                    webService.Execute(request);
                    if (!quietMode)
                    {
                        Console.WriteLine("User with id = {0} updated with Language settings", entityId);
                    }
                }
                catch (System.Web.Services.Protocols.SoapException se)
                {
                    // SOAP faults are logged with their detail XML and the full instance XML, then
                    // execution moves on to the dynamic property stage.
                    String errorMsg = String.Format("{0}\r\n", se.ToString());
                    errorMsg += String.Format("Soap Exception Detail: {0}\r\n", se.Detail.InnerXml);
                    errorMsg += String.Format("XML : {0}\r\n", instanceXML.InnerXml);
                    FileWriter.Instance.WriteToFile(errorMsg);
                }
                catch (System.Exception e)
                {
                    // Each log line is prefixed with the current thread's hash code so entries
                    // written by concurrent threads can be grouped.
                    String errorMsg = String.Format("[{0}]WARNING:  Unable to create crm entity.  Continuing, using null for child object's parentId\r\n", System.Threading.Thread.CurrentThread.GetHashCode());
                    errorMsg += String.Format("[{0}]WARNING:  {1}\r\n", System.Threading.Thread.CurrentThread.GetHashCode(), instanceXML.InnerXml);
                    errorMsg += String.Format("[{0}]WARNING:  {1}\r\n", System.Threading.Thread.CurrentThread.GetHashCode(), e.Message);
                    errorMsg += e.ToString();
                    FileWriter.Instance.WriteToFile(errorMsg);
                }
            }

            // Set Any Dynamic Properties on ther user
            XmlNodeList propertyList = instanceXML.DocumentElement.SelectNodes("//property");
            // "//property" searches the whole document, so property elements nested at any depth
            // are collected, not only direct children of the root.
            if (propertyList != null && propertyList.Count != 0)
            {
                DynamicEntity entity = new DynamicEntity();
                entity.Name = EntityName.systemuser.ToString();
                // One extra slot is reserved for the key: with 3 property elements, indices 0 to 2
                // hold them and index 3 holds the systemuserid key.
                entity.Properties = new Property[propertyList.Count + 1];
                for (int i = 0; i < propertyList.Count; i++)
                {
                    XmlNode currentProperty = propertyList[i];

                    // Each property element needs type, name and value attributes; a missing one
                    // throws NullReferenceException outside the try block.
                    switch (currentProperty.Attributes["type"].Value)
                    {
                        case "string":
                            entity.Properties[i] = CrmTypes.CreateStringProperty(currentProperty.Attributes["name"].Value, currentProperty.Attributes["value"].Value);
                            break;
                        case "owner":
                            // Owner values are always built as references to a systemuser record.
                            entity.Properties[i] = CrmTypes.CreateOwnerProperty(currentProperty.Attributes["name"].Value,
                                CrmTypes.CreateOwner(EntityName.systemuser.ToString(), new Guid(currentProperty.Attributes["value"].Value)));
                            break;
                        case "picklist":
                            entity.Properties[i] = CrmTypes.CreatePicklistProperty(currentProperty.Attributes["name"].Value,
                                CrmTypes.CreatePicklist(Int32.Parse(currentProperty.Attributes["value"].Value)));
                            break;
                        case "money":
                            entity.Properties[i] = CrmTypes.CreateCrmMoneyProperty(currentProperty.Attributes["name"].Value,
                                CrmTypes.CreateCrmMoney(Decimal.Parse(currentProperty.Attributes["value"].Value)));
                            break;
                        case "boolean":
                            entity.Properties[i] = CrmTypes.CreateCrmBooleanProperty(currentProperty.Attributes["name"].Value,
                                CrmTypes.CreateCrmBoolean(Boolean.Parse(currentProperty.Attributes["value"].Value)));
                            break;
                        case "decimal":
                            entity.Properties[i] = CrmTypes.CreateCrmDecimalProperty(currentProperty.Attributes["name"].Value,
                                CrmTypes.CreateCrmDecimal(Decimal.Parse(currentProperty.Attributes["value"].Value)));
                            break;
                        // The datetime value is passed through as its raw attribute string,
                        // unparsed.
                        case "datetime":
                            entity.Properties[i] = CrmTypes.CreateCrmDateTimeProperty(currentProperty.Attributes["name"].Value,
                                CrmTypes.CreateCrmDateTime(currentProperty.Attributes["value"].Value));
                            break;
                        case "float":
                            entity.Properties[i] = CrmTypes.CreateCrmFloatProperty(currentProperty.Attributes["name"].Value,
                                CrmTypes.CreateCrmFloat(float.Parse(currentProperty.Attributes["value"].Value)));
                            break;
                        // Lookup values always point at the account entity, whatever the attribute
                        // name.
                        case "lookup":
                            entity.Properties[i] = CrmTypes.CreateLookupProperty(currentProperty.Attributes["name"].Value,
                                CrmTypes.CreateLookup(EntityName.account.ToString(), new Guid(currentProperty.Attributes["value"].Value)));
                            break;
                        // An unrecognized type, such as "memo", only prints a message and leaves
                        // that array slot null, and the null entry is still sent in the update.
                        default:
                            Console.WriteLine(currentProperty.Attributes["type"].Value + " is not implemented yet. Needs to be implemented to generate Property");
                            break;
                    }
                }
                // The key property identifies which user record the update applies to, using the
                // id of the user just created.
                entity.Properties[propertyList.Count] = CrmTypes.CreateKeyProperty("systemuserid", new Key(new Guid(entityId)));
                TargetUpdateDynamic target = new TargetUpdateDynamic();
                target.Entity = entity;
                // All collected properties go to the service in one update call, so none of them
                // is applied unless that call succeeds.
                UpdateRequest updateRequest = new UpdateRequest();
                updateRequest.Target = target;
                try
                {
                    webService.Execute(updateRequest);
                    if (!quietMode)
                    {
                        Console.WriteLine("User with id = {0} updated with dynamic Attributes", entityId);
                    }
                }
                catch (System.Web.Services.Protocols.SoapException se)
                {
                    String errorMsg = String.Format("{0}\r\n", se.ToString());
                    errorMsg += String.Format("Soap Exception Detail: {0}\r\n", se.Detail.InnerXml);
                    errorMsg += String.Format("XML : {0}\r\n", instanceXML.InnerXml);
                    FileWriter.Instance.WriteToFile(errorMsg);
                }
                catch (System.Exception e)
                {
                    String errorMsg = String.Format("[{0}]WARNING:  Unable to create crm entity.  Continuing, using null for child object's parentId\r\n", System.Threading.Thread.CurrentThread.GetHashCode());
                    errorMsg += String.Format("[{0}]WARNING:  {1}\r\n", System.Threading.Thread.CurrentThread.GetHashCode(), instanceXML.InnerXml);
                    errorMsg += String.Format("[{0}]WARNING:  {1}\r\n", System.Threading.Thread.CurrentThread.GetHashCode(), e.Message);
                    errorMsg += e.ToString();
                    FileWriter.Instance.WriteToFile(errorMsg);
                }
            }

            // Assign Role to a user
            role lRole = null;
            // businessunitid must hold a Guid string; an empty or missing value throws before the
            // try block below.
            if (instanceXML.DocumentElement.SelectSingleNode("role") != null)
            {
                Guid lBuid = new Guid(instanceXML.DocumentElement.SelectSingleNode("businessunitid").InnerText);
                QueryExpression q = new QueryExpression();
                q.EntityName = "role";
                q.ColumnSet = new ColumnSet { Attributes = new String[] { "roleid" } };

                // The query requires a role whose name equals the role element's text and whose
                // businessunitid equals the user's business unit.
                ConditionExpression[] conditions = new ConditionExpression[2];
                conditions[0] = new ConditionExpression();
                conditions[0].AttributeName = "name";
                conditions[0].Operator = ConditionOperator.Equal;
                conditions[0].Values = new Object[] { instanceXML.DocumentElement.SelectSingleNode("role").InnerText };

                conditions[1] = new ConditionExpression();
                conditions[1].AttributeName = "businessunitid";
                conditions[1].Operator = ConditionOperator.Equal;
                conditions[1].Values = new Object[] { lBuid };

                q.Criteria = new FilterExpression();
                q.Criteria.Conditions = conditions;
                try
                {
                    // When several roles match, only the first returned entity is used.
                    BusinessEntityCollection becoll = webService.RetrieveMultiple(q);
                    BusinessEntity[] bes = becoll.BusinessEntities;
                    if (bes != null && bes.Length > 0)
                    {
                        lRole = (role)bes[0];
                    }
                }
                catch (System.Web.Services.Protocols.SoapException se)
                {
                    // Only SOAP faults are caught around the lookup; other exceptions propagate.
                    // After a fault lRole stays null, which leads to the "No role could be found"
                    // log.
                    FileWriter.Instance.WriteToFile(String.Format("{0}\r\nSoap Exception Detail: {1}", se.ToString(), se.Detail.InnerXml));
                }
                if (lRole != null)
                {
                    AssignUserRolesRoleRequest assignRole = new AssignUserRolesRoleRequest();
                    // Exactly one role id is sent, so each call assigns a single role to the user.
                    assignRole.RoleIds = new Guid[1];
                    assignRole.RoleIds[0] = lRole.roleid.Value;
                    assignRole.UserId = new Guid(entityId);
                    try
                    {
                        webService.Execute(assignRole);
                        if (!quietMode)
                        {
                            Console.WriteLine("User with id = {0} assigned roleid = {1}", entityId, lRole.roleid.Value.ToString());
                        }
                    }
                    catch (System.Web.Services.Protocols.SoapException se)
                    {
                        String errorMsg = String.Format("{0}\r\n", se.ToString());
                        errorMsg += String.Format("Soap Exception Detail: {0}\r\n", se.Detail.InnerXml);
                        errorMsg += String.Format("XML : {0}\r\n", instanceXML.InnerXml);
                        FileWriter.Instance.WriteToFile(errorMsg);
                    }
                    catch (System.Exception e)
                    {
                        String errorMsg = String.Format("[{0}]WARNING:  Unable to create crm entity.  Continuing, using null for child object's parentId\r\n", System.Threading.Thread.CurrentThread.GetHashCode());
                        errorMsg += String.Format("[{0}]WARNING:  {1}\r\n", System.Threading.Thread.CurrentThread.GetHashCode(), instanceXML.InnerXml);
                        errorMsg += String.Format("[{0}]WARNING:  {1}\r\n", System.Threading.Thread.CurrentThread.GetHashCode(), e.Message);
                        errorMsg += e.ToString();
                        FileWriter.Instance.WriteToFile(errorMsg);
                    }
                }
                else
                {
                    // Reached both when the query matched nothing and when the lookup raised a
                    // SOAP fault.
                    FileWriter.Instance.WriteToFile("No role could be found");
                }
            }
        }
    }
}
