/*
 * Serializable container for parameter definitions and classifications; either list may be null,
 * so readers must handle a missing list.
 */
using System;
using System.Collections.Generic;
using PropertiesTool.Schemes;

namespace PropertiesTool.Mappers
{
    [Serializable]
    public class ConfigurationSchemaMap
    {
        public List<ParametersSchema>? Properties { get; set; }
        public List<ClassificationSchema>? Classifications { get; set; }
    }
}
