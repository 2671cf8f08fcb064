/*
 * Turns parsed XML properties and shared parameter entries into ParameterModel records and writes
 * them, with the category classifications, as JSON into the chosen folder, then opens that folder
 * in Explorer. It can also load such JSON back into the two public static lists. Loading
 * parameters sorts them by name, then replaces the expected values of creation-phase parameters
 * with the phase names of RevitApi.Document. CreateJsonFile neither reads nor writes the static
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Nice3point.Revit.Extensions;
using PropertiesTool.Schemes;
using PropertiesTool.ViewModels.Objects;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace PropertiesTool.Core;

public static class JsonCreator
{
   /// <summary>
   /// Replaced as a whole by each OpenJsonFileParameter call, and likewise CategoryClassifications
   /// by OpenJsonFileClassification.
   /// </summary>
   public static List<ParameterModel> ParameterModels = new List<ParameterModel>();
   public static List<CategoryClassification> CategoryClassifications = new List<CategoryClassification>();


   public static void OpenJsonFileParameter(string content)
   {
      JsonSerializerOptions serializerOptions = new JsonSerializerOptions();

      // Sorting reads ParameterName.Name, so every deserialized entry needs a ParameterName
      // object.
      ParameterModels = JsonSerializer.Deserialize<List<ParameterModel>>(content, serializerOptions)
         .OrderBy(p => p.ParameterName.Name).ToList();
      SetPhaseExpectedValues();
   }

   public static void OpenJsonFileClassification(string content)
   {
      JsonSerializerOptions serializerOptions = new JsonSerializerOptions();
      CategoryClassifications = JsonSerializer.Deserialize<List<CategoryClassification>>(content, serializerOptions);
   }

   public static void CreateJsonFile(string path, List<SharedParameterFile> sharedParameterFiles, XmlData xmlData)
   {
      List<ParameterModel> parameterModels = new List<ParameterModel>();
      // A property becomes a model only if a shared parameter has its name or it is flagged
      // built-in; any other property is dropped.
      foreach (XmlProperty property in xmlData.Properties)
      {
         // A shared parameter name match takes precedence over the built-in flag; if several files
         // hold that name, the first entry found supplies GUID, visibility and read-only state.
         if (sharedParameterFiles.Any(x => x.Name == property.Name))
         {
            SharedParameterFile sp = sharedParameterFiles.FirstOrDefault(x => x.Name == property.Name);

            ParameterNameModel nameModel = new ParameterNameModel
            {
               BuiltInName = property.BuiltinName,
               IsBuiltIn = property.BuiltinCheck,
               Name = property.Name
            };

            // ReadOnly mirrors the shared parameter's modifiable column: 0 there gives ReadOnly
            // true.
            bool read = sp is { IsModifiable: false };
            if (sp != null)
            {
               parameterModels.Add(new ParameterModel()
               {
                  ParameterGuid = sp.Guid,
                  ParameterName = nameModel,
                  ParameterGroup = property.Groupe,
                  ParameterType = property.ValueDescriptor,
                  ParameterDescription = property.Description,
                  ParameterVisible = sp.IsVisible,
                  ReadOnly = read,
                  ParameterRegroupment = "Données d'identification",
                  ParameterTypeOccurence = "Occurence",
                  ParameterCategories = property.ListCategories,
                  Responses = property.Responsable,
                  PhaseResponses = property.PhaseResponsables,
                  Gid = property.PhaseCode,
                  ExpectedValues = property.ChoixValue
               });
            }
         }
         else
         {
            if (property.BuiltinCheck)
            {
               ParameterNameModel nameModel = new ParameterNameModel();

               // Every built-in parameter is written read-only except WALL_STRUCTURAL_SIGNIFICANT,
               // which stays editable.
               bool read = property.BuiltinName != "WALL_STRUCTURAL_SIGNIFICANT";
               nameModel.BuiltInName = property.BuiltinName;
               nameModel.IsBuiltIn = property.BuiltinCheck;
               nameModel.Name = property.Name;

               // ParameterGuid stays null, so the WhenWritingNull option below leaves it out of
               // the JSON; visibility is always true for built-ins.
               parameterModels.Add(new ParameterModel()
               {
                  ParameterGuid = null,
                  ParameterName = nameModel,
                  ParameterGroup = property.Groupe,
                  ParameterType = property.ValueDescriptor,
                  ParameterDescription = property.Description,
                  ParameterVisible = true,
                  ReadOnly = read,
                  ParameterRegroupment = "Données d'identification",
                  ParameterTypeOccurence = "Occurence",
                  ParameterCategories = property.ListCategories,
                  Responses = property.Responsable,
                  PhaseResponses = property.PhaseResponsables,
                  Gid = property.PhaseCode,
                  ExpectedValues = property.ChoixValue
               });
            }
         }
      }

      JsonSerializerOptions serializerOptions = new JsonSerializerOptions()
      {
         DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
         Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
      };
      // The first pass writes the compact _Server files; the second copies the options with
      // indentation and writes the unsuffixed ones, so a run produces four files.
      CreateJson(path, xmlData, parameterModels, serializerOptions);

      serializerOptions = new JsonSerializerOptions(serializerOptions) { WriteIndented = true };
      CreateJson(path, xmlData, parameterModels, serializerOptions);

      // Opens the output folder in Windows Explorer.
      Process.Start("explorer.exe", path);
   }

   private static void CreateJson(string path, XmlData xmlData, List<ParameterModel> parameterModels,
      JsonSerializerOptions options)
   {
       // Example: indented options give Parameters.json and Classifications.json, compact options
       // give Parameters_Server.json and Classifications_Server.json.
       var serverPath = options.WriteIndented is true ? string.Empty : "_Server";

      // File.Create overwrites a file left by an earlier run.
      using (FileStream fileStream = File.Create(path.AppendPath($"Parameters{serverPath}.json")))
      {
         JsonSerializer.Serialize(fileStream, parameterModels, options);
      }

      using (FileStream fileStream = File.Create(path.AppendPath($"Classifications{serverPath}.json")))
      {
         JsonSerializer.Serialize(fileStream, xmlData.Classifications, options);
      }
   }

   /// <summary>
   /// Every loaded parameter whose BuiltInName is PHASE_CREATED gets the same list object: the
   /// document's phase element names, sorted by the default string order.
   /// </summary>
   private static void SetPhaseExpectedValues()
   {
      IEnumerable<ParameterModel> parameters = ParameterModels
         .Where(p => p.ParameterName.BuiltInName == "PHASE_CREATED");

      var phases = RevitApi.Document.GetInstances(BuiltInCategory.OST_Phases)
         .Select(phase => phase.Name)
         .OrderBy(i => i)
         .ToList();

      foreach (ParameterModel parameter in parameters)
      {
         parameter.ExpectedValues = phases;
      }
   }
}
