// Stand-in for the CRM 4.0 SDK's messages and queries (Microsoft.Crm.Sdk.Proxy), with what the stand-in
// server does for each.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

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
        Open, Scheduled, Completed, Canceled
    }

    public class SetStateAppointmentRequest : Request
    {
        public Guid EntityId;
        public AppointmentState AppointmentState;
        public int AppointmentStatus;

        internal override Response Run(Organization organization)
        {
            throw Organization.Fault("SetStateAppointment is not handled by the stand-in");
        }
    }

    public class AddItemCampaignRequest : Request
    {
        public Guid CampaignId, EntityId;
        public EntityName EntityName;

        internal override Response Run(Organization organization)
        {
            throw Organization.Fault("AddItemCampaign is not handled by the stand-in");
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
            throw Organization.Fault("AddItemCampaignActivity is not handled by the stand-in");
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
            throw Organization.Fault("UpdateUserSettingsSystemUser is not handled by the stand-in");
        }
    }

    public class AssignUserRolesRoleRequest : Request
    {
        public Guid[] RoleIds;
        public Guid UserId;

        internal override Response Run(Organization organization)
        {
            throw Organization.Fault("AssignUserRolesRole is not handled by the stand-in");
        }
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
            throw Organization.Fault("Update is not handled by the stand-in");
        }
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
    }

    public class BusinessEntityCollection
    {
        public BusinessEntity[] BusinessEntities;
    }
}
