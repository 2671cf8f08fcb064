/*
 * Flat parameter name with its built-in flag and built-in name.
 */
namespace PropertiesTool.ViewModels.Objects;

public class ParameterNameModel
{
    public string Name { get; set; }
    public bool IsBuiltIn { get; set; }
    public string BuiltInName { get; set; }
}
