/*
 * Holds the fixed GUID under which the ribbon settings schema is registered.
 */
using System;

namespace PropertiesTool.Core.ExtensibleStorage
{
    internal static class SchemaGuids
    {
        public static readonly Guid RibbonSchemaGuid = new Guid("5C221A42-8323-40AE-8444-D7D96F568858");
    }
}
