// Stand-in for the CRM server's CrmTypes helper (Microsoft.Crm.BusinessEntities): builds the values and the
// properties of a DynamicEntity.
using System;
using Microsoft.Crm.Sdk.Proxy;

namespace Microsoft.Crm.BusinessEntities
{
    public static class CrmTypes
    {
        /// <summary>
        /// Every property here is one untyped Property holding its value as object; the CRM SDK
        /// instead returns a typed subclass, such as StringProperty or LookupProperty.
        /// </summary>
        private static Property CreateProperty(string name, object value)
        {
            return new Property { Name = name, Value = value };
        }

        public static Property CreateStringProperty(string name, string value) { return CreateProperty(name, value); }
        public static Property CreateOwnerProperty(string name, Owner value) { return CreateProperty(name, value); }
        public static Property CreatePicklistProperty(string name, Picklist value) { return CreateProperty(name, value); }
        public static Property CreateCrmMoneyProperty(string name, CrmMoney value) { return CreateProperty(name, value); }
        public static Property CreateCrmBooleanProperty(string name, CrmBoolean value) { return CreateProperty(name, value); }
        public static Property CreateCrmDecimalProperty(string name, CrmDecimal value) { return CreateProperty(name, value); }
        public static Property CreateCrmDateTimeProperty(string name, CrmDateTime value) { return CreateProperty(name, value); }
        public static Property CreateCrmFloatProperty(string name, CrmFloat value) { return CreateProperty(name, value); }
        public static Property CreateLookupProperty(string name, Lookup value) { return CreateProperty(name, value); }
        public static Property CreateKeyProperty(string name, Key value) { return CreateProperty(name, value); }

        public static Owner CreateOwner(string type, Guid value) { return new Owner { type = type, Value = value }; }
        public static Lookup CreateLookup(string type, Guid value) { return new Lookup { type = type, Value = value }; }
        public static Picklist CreatePicklist(int value) { return new Picklist { Value = value }; }
        public static CrmMoney CreateCrmMoney(decimal value) { return new CrmMoney { Value = value }; }
        public static CrmBoolean CreateCrmBoolean(bool value) { return new CrmBoolean { Value = value }; }
        public static CrmDecimal CreateCrmDecimal(decimal value) { return new CrmDecimal { Value = value }; }
        public static CrmDateTime CreateCrmDateTime(string value) { return new CrmDateTime { Value = value }; }
        public static CrmFloat CreateCrmFloat(float value) { return new CrmFloat { Value = value }; }
    }
}
