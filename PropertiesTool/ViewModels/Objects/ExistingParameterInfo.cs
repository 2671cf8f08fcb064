/*
 * Data about a parameter already bound in a project: its name, group and data type ids, binding
 * kind and categories, and where it came from.
 */
using Autodesk.Revit.DB;

namespace PropertiesTool.ViewModels.Objects;

/// <summary>
/// A parameter already bound in the project.
/// </summary>
public class ExistingParameterInfo
{
    public string Name { get; set; }
    public ForgeTypeId Group { get; set; }
    public ForgeTypeId Type { get; set; }
    public bool BoundToInstance { get; set; }
    public string[] BoundCategories { get; set; }
    public bool FromShared { get; set; }
    public string Guid { get; set; }
    public string Owner { get; set; }
}
