/*
 * Name plus a check flag, for showing a BIM use as selectable.
 */
namespace PropertiesTool.ViewModels.Objects;

public class BimUseDto
{
    public string Name { get; set; }
    public bool IsChecked { get; set; }
}
