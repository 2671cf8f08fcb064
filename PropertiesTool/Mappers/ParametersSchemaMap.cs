/*
 * Converts a ParametersSchema into a new ParametersSchemaDto by copying it member by member; a
 * null schema gives null.
 */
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

        var dto = new ParametersSchemaDto();
        // Name and built-in info are copied only when both the source and the new DTO's own
        // ParameterInfo are non-null. This relies on the DTO constructing that object itself.
        if (schema.ParameterInfo != null && dto.ParameterInfo != null)
        {
            dto.ParameterInfo.Name = schema.ParameterInfo.Name;
            dto.ParameterInfo.ParameterBuiltInInfo = schema.ParameterInfo.ParameterBuiltInInfo;
        }

        // The remaining members are assigned as they are, with no null checks.
        dto.ParameterProperties = schema.ParameterProperties;
        dto.SharedParameterInfo = schema.SharedParameterInfo;
        dto.ExpectedValues = schema.ExpectedValues;
        dto.BimUses = schema.BimUses;
        return dto;
    }
}
