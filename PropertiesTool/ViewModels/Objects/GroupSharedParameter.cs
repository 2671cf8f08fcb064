/*
 * Shared-parameter group identified by an integer Id and a name.
 */
namespace PropertiesTool.ViewModels.Objects;
public class GroupSharedParameter
{
    public int Id { get; set; }
    public string Name { get; set; }
}
