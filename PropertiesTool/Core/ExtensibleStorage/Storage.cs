/*
 * Provides the extensible storage schema for ribbon settings, with two string fields named by the
 * constants below.
 */
using Autodesk.Revit.DB.ExtensibleStorage;

namespace PropertiesTool.Core.ExtensibleStorage
{
    public static class Storage
    {
        public const string RibbonVersionField = "RibbonVersionField";
        public const string RibbonStateField = "RibbonStateField";
        public static Schema GetRibbonSchema()
        {
            // A schema that is already registered is returned as is, so the schema with this GUID
            // is built only once per session.
            var schema = Schema.Lookup(SchemaGuids.RibbonSchemaGuid);
            if (schema != null)
            {
                return schema;
            }

            var builder = new SchemaBuilder(SchemaGuids.RibbonSchemaGuid)
                .SetSchemaName("PropertiesToolSchema")
                .SetDocumentation("Schema contains setup settings")
                .SetVendorId("BelnoVel")
                .SetReadAccessLevel(AccessLevel.Public)
                .SetWriteAccessLevel(AccessLevel.Public);

            // Both fields store strings; code that reads or writes entities must use these same
            // field names.
            builder.AddSimpleField(RibbonVersionField, typeof(string));
            builder.AddSimpleField(RibbonStateField, typeof(string));

            return builder.Finish();
        }
    }
}
