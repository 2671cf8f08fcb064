/*
 * Built-in flag, built-in name and listed Revit versions for a parameter.
 */
using System.Collections.Generic;

namespace PropertiesTool.ViewModels.Objects;

public class ParameterBuiltInInfo
{
    public bool IsBuiltIn { get; set; }
    public string BuiltInName { get; set; }
    public List<string> RevitVersions { get; set; }
}
