namespace PropertiesTool.ViewModels.Objects;

/// <summary>
/// One text per language; any of them may be null when not assigned.
/// </summary>
public class DifferentLanguageName
{
    public string Fr { get; set; }
    public string En { get; set; }
    public string De { get; set; }
}
