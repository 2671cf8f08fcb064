/*
 * Serializable bundle describing one parameter: its info, properties, shared-parameter data,
 * expected values, BIM uses and classifications; no property is initialized, so each starts null.
 */
using PropertiesTool.ViewModels.Objects;
using System;
using System.Collections.Generic;

namespace PropertiesTool.Schemes;

[Serializable]
public class ParametersSchema
{
    public ParameterInfo ParameterInfo { get; set; }
    public ParameterProperties ParameterProperties { get; set; }
    public SharedParameterInfo SharedParameterInfo { get; set; }
    public ExpectedValues ExpectedValues { get; set; }
    public List<BimUse> BimUses { get; set; }
    public List<string> Classifications { get; set; }
}
