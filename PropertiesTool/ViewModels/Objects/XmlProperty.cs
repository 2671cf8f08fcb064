/*
 * Accumulates one property read from the XML definitions; the readonly lists start empty and grow
 * as later definitions of the same name are merged, while scalar fields come from the first kept
 * definition, and Categories holds the parsed category set.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PropertiesTool.ViewModels.Objects;

public class XmlProperty
{
   public readonly List<string> ChoixValue = new List<string>();
   public readonly List<string> ListCategories = new List<string>();
   public readonly List<string> PhaseCode = new List<string>();
   public readonly List<PhaseResponsable> PhaseResponsables = new List<PhaseResponsable>();
   public readonly List<string> Responsable = new List<string>();
   public bool BuiltinCheck { get; set; }

   public string BuiltinName { get; set; }

   public string Groupe { get; set; }

   public string Name { get; set; }
   public string Description { get; set; }
   public string ValueDescriptor { get; set; }
   public ForgeTypeId Type { get; set; }
   public CategorySet Categories { get; set; }
}
