/*
 * Category name with its classification list, which stays null until assigned.
 */
using System.Collections.Generic;

namespace PropertiesTool.ViewModels.Objects;

public class CategoryClassification
{
    public string Name { get; set; }
    public List<string> Classification { get; set; }
}
