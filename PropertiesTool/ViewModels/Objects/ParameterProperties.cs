/*
 * Two strings for a parameter: its Type_Instance value and group.
 */
namespace PropertiesTool.ViewModels.Objects;

public class ParameterProperties
{
    public string Type_Instance { get; set; }
    public string Group { get; set; }
}
