namespace PropertiesTool.ViewModels.Enums;

/// <summary>
/// Tells instance parameters apart from type parameters of a Revit element.
/// </summary>
public enum TypeParameter
{
    /// <summary>
    ///     Instance parameter.
    /// </summary>
    Instance,

    /// <summary>
    ///     Type parameter.
    /// </summary>
    Type
}
