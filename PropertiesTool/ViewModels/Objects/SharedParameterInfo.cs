/*
 * Shared-parameter definition with a string GUID and data type, a multilingual group and
 * description, and three flags stored as int rather than bool.
 */
namespace PropertiesTool.ViewModels.Objects;

public class SharedParameterInfo
{
    public string ParameterGuid { get; set; }
    public string Name { get; set; }
    public string DataType { get; set; }
    public DifferentLanguageName Group { get; set; }
    public int IsVisible { get; set; }
    public DifferentLanguageName Description { get; set; }
    public int UserModifiable { get; set; }
    public int IsHideWhenNoValue { get; set; }
}
