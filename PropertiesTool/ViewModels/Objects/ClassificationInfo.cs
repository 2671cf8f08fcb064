/*
 * Classification with a multilingual name and a code that defaults to empty.
 */
namespace PropertiesTool.ViewModels.Objects;

public class ClassificationInfo
{
    public DifferentLanguageName Name { get; set; }
    public string Code { get; set; } = string.Empty;
}
