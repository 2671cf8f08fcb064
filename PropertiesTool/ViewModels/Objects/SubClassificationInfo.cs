/*
 * Sub-classification with a multilingual name, a code, and IFC2x3 and IFC4 strings.
 */
namespace PropertiesTool.ViewModels.Objects;

public class SubClassificationInfo
{
    public DifferentLanguageName Name { get; set; }
    public string Code { get; set; }
    public string IFC2x3 { get; set; }
    public string IFC4 { get; set; }
}
