/*
 * Multilingual parameter name paired with its built-in details; both start null.
 */
namespace PropertiesTool.ViewModels.Objects;

public class ParameterInfo
{
    public DifferentLanguageName Name { get; set; }
    public ParameterBuiltInInfo ParameterBuiltInInfo { get; set; }
}
