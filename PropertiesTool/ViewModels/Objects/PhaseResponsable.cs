/*
 * One phase code and responsible pair, with the classifications and categories gathered for it.
 */
using System.Collections.Generic;

namespace PropertiesTool.ViewModels.Objects;

public class PhaseResponsable
{
    public string Name { get; set; }
    public string Responsable { get; set; }
    public List<string> Classification { get; set; }
    public List<string> Categorie { get; set; }
}
