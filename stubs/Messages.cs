// Stand-in for the CRM 4.0 SDK's messages and queries (Microsoft.Crm.Sdk.Proxy), with what the stand-in
// server does for each.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Crm.BusinessEntities;

namespace Microsoft.Crm.Sdk.Proxy
{
    // finds the caller among the organization's system users by domain name
    public class WhoAmIRequest : Request
    {
        internal override Response Run(Organization organization)
        {
            XmlElement user = organization.Select("systemuser", new Dictionary<string, string> { { "domainname", organization.Caller } }).FirstOrDefault();
            if (user == null)
            {
                throw Organization.Fault(organization.Caller + " is not a user of this organization");
            }
            return new WhoAmIResponse { UserId = new Guid(user.GetAttribute("id")), BusinessUnitId = new Guid(user["businessunitid"].InnerText), OrganizationId = organization.Id };
        }
    }

    public class WhoAmIResponse : Response
    {
        public Guid UserId, BusinessUnitId, OrganizationId;
    }

    public enum AppointmentState
    {
        /// <summary>
        /// These members are ordered differently from the SDK's, where Open, Completed, Canceled
        /// and Scheduled are 0 to 3, so numeric values differ; the stub stores the name.
        /// </summary>
        Open, Scheduled, Completed, Canceled
    }

    public class SetStateAppointmentRequest : Request
    {
        public Guid EntityId;
        public AppointmentState AppointmentState;
        public int AppointmentStatus;

        internal override Response Run(Organization organization)
        {
            // AppointmentStatus is ignored and only statecode is stored, as the state's name; the
            // CRM server also sets the status reason from it.
            Organization.SetField(organization.Record("appointment", EntityId), "statecode", AppointmentState.ToString());
            return new SetStateAppointmentResponse();
        }
    }

    public class SetStateAppointmentResponse : Response
    {
    }

    internal static class CampaignItems
    {
        // stores an item of a campaign or a campaign activity that exists, once
        internal static Guid Add(Organization organization, BusinessEntity item, string listName, Guid listId, string itemField, Guid itemId)
        {
            organization.Record(listName, listId);
            Dictionary<string, string> fields = new Dictionary<string, string> { { listName + "id", listId.ToString() }, { itemField, itemId.ToString() } };
            if (organization.Select(item.GetType().Name, fields).Count > 0)
            {
                throw Organization.Fault(String.Format("{0} {1:B} is already in {2} {3:B}", item.GetType().Name, itemId, listName, listId));
            }
            return organization.Insert(item);
        }
    }

    public class AddItemCampaignRequest : Request
    {
        public Guid CampaignId, EntityId;
        public EntityName EntityName;

        internal override Response Run(Organization organization)
        {
            campaignitem item = new campaignitem { campaignid = CrmTypes.CreateLookup("campaign", CampaignId), entityid = CrmTypes.CreateLookup(EntityName.ToString(), EntityId) };
            return new AddItemCampaignResponse { CampaignItemId = CampaignItems.Add(organization, item, "campaign", CampaignId, "entityid", EntityId) };
        }
    }

    public class AddItemCampaignResponse : Response
    {
        public Guid CampaignItemId;
    }

    public class AddItemCampaignActivityRequest : Request
    {
        public Guid CampaignActivityId, ItemId;
        public EntityName EntityName;

        internal override Response Run(Organization organization)
        {
            campaignactivityitem item = new campaignactivityitem { campaignactivityid = CrmTypes.CreateLookup("campaignactivity", CampaignActivityId), itemid = CrmTypes.CreateLookup(EntityName.ToString(), ItemId) };
            return new AddItemCampaignActivityResponse { CampaignActivityItemId = CampaignItems.Add(organization, item, "campaignactivity", CampaignActivityId, "itemid", ItemId) };
        }
    }

    public class AddItemCampaignActivityResponse : Response
    {
        public Guid CampaignActivityItemId;
    }

    public class UpdateUserSettingsSystemUserRequest : Request
    {
        public Guid UserId;
        public usersettings Settings;

        internal override Response Run(Organization organization)
        {
            Organization.SetField(organization.Record("systemuser", UserId), "usersettings", Settings);
            return new UpdateUserSettingsSystemUserResponse();
        }
    }

    public class UpdateUserSettingsSystemUserResponse : Response
    {
    }

    public class AssignUserRolesRoleRequest : Request
    {
        public Guid[] RoleIds;
        public Guid UserId;

        internal override Response Run(Organization organization)
        {
            XmlElement user = organization.Record("systemuser", UserId);
            foreach (Guid roleId in RoleIds)
            {
                organization.Record("role", roleId);
                Organization.Append(user, new Key(roleId), "roleid");
            }
            return new AssignUserRolesRoleResponse();
        }
    }

    public class AssignUserRolesRoleResponse : Response
    {
    }

    public class Property
    {
        public string Name;
        public object Value;
    }

    public class DynamicEntity
    {
        public string Name;
        public Property[] Properties;
    }

    public class TargetUpdateDynamic
    {
        public DynamicEntity Entity;
    }

    public class UpdateRequest : Request
    {
        public TargetUpdateDynamic Target;

        internal override Response Run(Organization organization)
        {
            // the key property names the record; the others may be fields that the proxy class doesn't have
            Property key = Target.Entity.Properties.First(property => property != null && property.Value is Key);
            // The record is found by the first property holding a Key, whatever its name; the CRM
            // server takes the key from the property named for the entity's primary key.
            XmlElement record = organization.Record(Target.Entity.Name, ((Key)key.Value).Value);
            foreach (Property property in Target.Entity.Properties)
            {
                if (property != null && property != key)
                {
                    Organization.SetField(record, property.Name, property.Value);
                }
            }
            return new UpdateResponse();
        }
    }

    public class UpdateResponse : Response
    {
    }

    public enum ConditionOperator
    {
        Equal
    }

    public class ConditionExpression
    {
        public string AttributeName;
        public ConditionOperator Operator;
        public object[] Values;
    }

    public class FilterExpression
    {
        public ConditionExpression[] Conditions;
    }

    public class ColumnSet
    {
        public string[] Attributes;
    }

    public class QueryExpression
    {
        public string EntityName;
        public ColumnSet ColumnSet;
        public FilterExpression Criteria;

        // the stored records of the entity whose fields equal every condition's value
        internal BusinessEntityCollection Run(Organization organization)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(BusinessEntity).Assembly.GetType(typeof(BusinessEntity).Namespace + "." + EntityName), new XmlRootAttribute(EntityName));
            // ColumnSet and each condition's operator are ignored, and only a condition's first
            // value is compared, so every stored field of each match is returned; the CRM server
            // returns only the requested columns.
            Dictionary<string, string> conditions = Criteria.Conditions.ToDictionary(condition => condition.AttributeName, condition => Convert.ToString(condition.Values[0]));
            return new BusinessEntityCollection { BusinessEntities = organization.Select(EntityName, conditions).Select(record => (BusinessEntity)serializer.Deserialize(new XmlNodeReader(record))).ToArray() };
        }
    }

    public class BusinessEntityCollection
    {
        public BusinessEntity[] BusinessEntities;
    }
}
