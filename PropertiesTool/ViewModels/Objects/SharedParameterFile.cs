/*
 * One PARAM line of a shared parameter text file, with its group name resolved from that file's
 * GROUP lines.
 */
namespace PropertiesTool.ViewModels.Objects;

public class SharedParameterFile
{
    public string Name { get; set; }
    public string Type { get; set; }
    public string Guid { get; set; }
    public string Group { get; set; }
    public bool IsVisible { get; set; }
    public bool IsModifiable { get; set; }
    public string Description { get; set; }
}
