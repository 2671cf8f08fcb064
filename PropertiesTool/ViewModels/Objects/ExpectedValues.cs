/*
 * Expected values as three string lists, Fr, En and De, each null until set.
 */
using System.Collections.Generic;

namespace PropertiesTool.ViewModels.Objects;

public class ExpectedValues
{
    public List<string> Fr { get; set; }
    public List<string> En { get; set; }
    public List<string> De { get; set; }
}
