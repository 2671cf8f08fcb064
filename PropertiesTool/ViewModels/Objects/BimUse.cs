/*
 * One BIM use with its name, responsible party, phases and classifications; both lists start
 * empty.
 */
using System.Collections.Generic;

namespace PropertiesTool.ViewModels.Objects;

public class BimUse
{
    public string Name { get; set; }
    public string Responsible { get; set; }
    public List<string> Phases { get; set; } = new();
    public List<string> Classification { get; set; } = new();
}
