/*
 * Plain settable properties that describe one parameter for JSON: its id and names, Revit group
 * and data type, visibility and read-only flags, category and phase lists, and the values it may
 * take.
 */
using System;
using System.Collections.Generic;
using PropertiesTool.ViewModels.Objects;

namespace PropertiesTool.Schemes;

/// <summary>
/// The older parameter format that JsonCreator writes and reads back; the configuration format is
/// ParametersSchema.
/// </summary>
[Serializable]
public class ParameterModel
{
   public string ParameterGuid { get; set; }
   public ParameterNameModel ParameterName { get; set; }
   public string ParameterGroup { get; set; }
   public string ParameterType { get; set; }
   public string ParameterDescription { get; set; }
   public bool ParameterVisible { get; set; }
   public bool ReadOnly { get; set; }
   public string ParameterRegroupment { get; set; }
   public string ParameterTypeOccurence { get; set; }
   /// <summary>
   /// None of the lists has an initializer, so each stays null unless it is set or present in the
   /// JSON.
   /// </summary>
   public List<string> ParameterCategories { get; set; }
   public List<string> Responses { get; set; }
   public List<PhaseResponsable> PhaseResponses { get; set; }
   public List<string> Gid { get; set; }
   public List<string> ExpectedValues { get; set; }
}
