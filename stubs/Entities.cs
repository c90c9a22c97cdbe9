// Stand-in for the CRM 4.0 SDK's entity proxy classes and value types (Microsoft.Crm.Sdk.Proxy): the fields
// that the templates and the code name, and each entity's id key. A value type keeps its Value as the text
// of its element when the stand-in server stores a record.
using System;
using System.Xml.Serialization;

namespace Microsoft.Crm.Sdk.Proxy
{
    /// <summary>
    /// Only the entity names the templates and code use are listed; the SDK's EntityName
    /// enumeration has many more, and a name missing here cannot be parsed into this enum.
    /// </summary>
    public enum EntityName
    {
        account, annotation, appointment, businessunit, campaign, campaignactivity, campaignactivityitem, campaignitem,
        campaignresponse, competitor, constraintbasedgroup, contact, customeraddress, discount, discounttype, incident,
        role, systemuser, usersettings
    }

    public abstract class BusinessEntity
    {
    }

    public class Key
    {
        public Key()
        {
        }

        public Key(Guid value)
        {
            Value = value;
        }

        [XmlText] public Guid Value;
    }

    /// <summary>
    /// The SDK's Lookup also carries the record's display name and null markers; this stub keeps
    /// only the entity type attribute and the id.
    /// </summary>
    public class Lookup
    {
        [XmlAttribute] public string type;
        [XmlText] public Guid Value;
    }

    public class Owner : Lookup
    {
    }

    public class Customer : Lookup
    {
    }

    /// <summary>
    /// The SDK's CrmNumber also has IsNull and a formatted value; here there is only Value, so a
    /// number is left out by leaving the field null.
    /// </summary>
    public class CrmNumber
    {
        public CrmNumber()
        {
        }

        public CrmNumber(int value)
        {
            Value = value;
        }

        [XmlText] public int Value;
    }

    public class CrmBoolean
    {
        [XmlText] public bool Value;
    }

    public class Picklist
    {
        [XmlText] public int Value;
    }

    public class CrmMoney
    {
        [XmlText] public decimal Value;
    }

    public class CrmDecimal
    {
        [XmlText] public decimal Value;
    }

    public class CrmFloat
    {
        [XmlText] public double Value;
    }

    public class CrmDateTime
    {
        [XmlText] public string Value;
    }

    /// <summary>
    /// Each entity holds only a few of the SDK class's attributes, and attributes not listed here
    /// cannot be set or read.
    /// </summary>
    public class account : BusinessEntity
    {
        public Key accountid;
        public Owner ownerid;
        public string name, telephone1, telephone2, websiteurl, emailaddress1;
        public CrmNumber numberofemployees;
        public string description;
        public Picklist industrycode, customertypecode, accountcategorycode, territorycode, accountratingcode, preferredcontactmethodcode, ownershipcode;
        public CrmBoolean creditonhold, donotemail, donotphone, donotfax, donotpostalmail;
        public string address1_line1, address1_city, address1_stateorprovince, address1_country, address1_postalcode, address1_telephone1, address1_name;
    }

    public class annotation : BusinessEntity
    {
        public Key annotationid;
        public Lookup objectid;
        public CrmBoolean isdocument;
        public string objecttypecode, subject;
        public Owner ownerid;
        public string notetext;
    }

    public class appointment : BusinessEntity
    {
        public Key activityid;
        public Owner ownerid;
        public string description, requiredattendees;
        public Lookup organizer;
        public string subcategory;
        public Picklist prioritycode;
        public CrmNumber scheduleddurationminutes;
        public CrmDateTime scheduledstart;
        public string subject;
        public Lookup regardingobjectid;
        public string statecode;
    }

    public class businessunit : BusinessEntity
    {
        public Key businessunitid;
        public string name;
        public Lookup parentbusinessunitid;
        public string emailaddress;
    }

    public class campaign : BusinessEntity
    {
        public Key campaignid;
        public string name;
        public Owner ownerid;
        public Picklist statuscode;
        public CrmNumber expectedresponse;
        public string description;
        public CrmDateTime createdon, modifiedon;
    }

    public class campaignactivity : BusinessEntity
    {
        public Key activityid;
        public Lookup regardingobjectid;
        public Owner ownerid;
        public string subject, description;
        public Picklist channeltypecode;
    }

    public class campaignactivityitem : BusinessEntity
    {
        public Key campaignactivityitemid;
        public Lookup campaignactivityid, itemid;
    }

    public class campaignitem : BusinessEntity
    {
        public Key campaignitemid;
        public Lookup campaignid, entityid;
    }

    public class campaignresponse : BusinessEntity
    {
        public Key activityid;
        public Lookup regardingobjectid;
        public Owner ownerid;
        public string subject, description;
        public Picklist responsecode;
    }

    public class competitor : BusinessEntity
    {
        public Key competitorid;
        public string name;
    }

    public class constraintbasedgroup : BusinessEntity
    {
        public Key constraintbasedgroupid;
        public string name;
        public Picklist grouptypecode;
    }

    public class contact : BusinessEntity
    {
        public Key contactid;
        public Customer parentcustomerid;
        public string firstname, middlename, lastname, jobtitle;
        public Owner ownerid;
        public CrmBoolean creditonhold;
        public Picklist preferredcontactmethodcode;
        public string emailaddress1;
        public CrmBoolean donotemail, donotphone, donotfax, donotpostalmail;
        public string mobilephone, telephone1, telephone2, fax;
        public string address1_line1, address1_city, address1_stateorprovince, address1_country, address1_postalcode, address1_telephone1, address1_name;
    }

    public class customeraddress : BusinessEntity
    {
        public Key customeraddressid;
        public Lookup parentid;
        public string objecttypecode, name, line1, line2, line3, city, country, stateorprovince, postalcode, telephone1, fax;
    }

    public class discount : BusinessEntity
    {
        public Key discountid;
        public Lookup discounttypeid;
        public CrmDecimal lowquantity, highquantity, percentage;
    }

    public class discounttype : BusinessEntity
    {
        public Key discounttypeid;
        public string name;
        public CrmBoolean isamounttype;
    }

    public class incident : BusinessEntity
    {
        public Key incidentid;
        public string title;
        public Picklist casetypecode, caseorigincode, customersatisfactioncode;
        public Owner ownerid;
        public Picklist statuscode;
        public string statecode;
        public Picklist prioritycode;
        public CrmDateTime followupby;
        public Lookup productid;
    }

    public class role : BusinessEntity
    {
        public Key roleid;
        public string name;
        public Lookup businessunitid;
    }

    public class systemuser : BusinessEntity
    {
        public Key systemuserid;
        public string domainname, firstname, lastname;
        public Lookup businessunitid;
        public string internalemailaddress;
        public Lookup organizationid;
    }

    public class usersettings : BusinessEntity
    {
        public Key systemuserid;
        public CrmNumber uilanguageid;
    }
}
