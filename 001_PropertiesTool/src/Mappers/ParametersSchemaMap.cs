using PropertiesTool.Schemes;
using PropertiesTool.ViewModels.Objects;
using Riok.Mapperly.Abstractions;

namespace PropertiesTool.Mappers;

[Mapper]
public static partial class ParametersSchemaMap
{
    /// <summary>
    /// Converter ParametersSchema to ParametersSchemaDto
    /// </summary>
    /// <param name="schema">object to convert</param>
    /// <returns>converted object</returns>
    public static ParametersSchemaDto? Convert(ParametersSchema? schema)
    {
        if (schema == null)
            return null;

        var unScheme = new ParametersSchemaDto();
        // ParameterInfo is copied only when both sides have one; otherwise the new object's
        // default stays.
        if (schema.ParameterInfo != null && unScheme.ParameterInfo != null)
        {
            unScheme.ParameterInfo.Name = schema.ParameterInfo.Name;
            unScheme.ParameterInfo.ParameterBuiltInInfo = schema.ParameterInfo.ParameterBuiltInInfo;
        }

        // These four are assigned by reference, so the DTO shares its lists with the schema.
        unScheme.ParameterProperties = schema.ParameterProperties;
        unScheme.SharedParameterInfo = schema.SharedParameterInfo;
        unScheme.ExpectedValues = schema.ExpectedValues;
        unScheme.BimUses = schema.BimUses;
        return unScheme;
    }
}
