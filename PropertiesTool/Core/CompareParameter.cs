/*
 * Creates shared parameter definitions from the loaded JSON configuration and binds them to model
 * categories. CreateJsonParameter drives the flow inside one transaction. It replaces the shared
 * parameter file with a fresh one. Then, for each configured parameter, it collects categories
 * from that parameter's classifications, creates or reuses the definition through
 * CreateSharedParameter, and binds it by instance through AttachSharedParameter. It reads the
 * static lists JsonHandler.Parameters, JsonHandler.Classifications and
 * GetRevitParameter.ParamList, so the configuration must be loaded and the existing parameters
 * scanned before it runs. The two private switches turn configuration strings into Revit spec and
 * group identifiers.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PropertiesTool.Controllers;
using PropertiesTool.Resources.Localization;
using PropertiesTool.Schemes;
using PropertiesTool.ViewModels.Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PropertiesTool.Core
{
    internal abstract class CompareParameter
    {
        /// <summary>
        /// Метод создающий новый общий параметр
        /// </summary> 
        /// <returns>Обновлённый параметр</returns>
        public static Definition CreateSharedParameter(string name, string group, string type, bool isModifiable,
            bool isVisible, bool hideWhenNoValue, string guid, string description)
        {
            // Any failure while opening the file, parsing the GUID or creating the definition is
            // shown and yields null; the caller treats null as "skip binding".
            try
            {
                var definitionFile = RevitApi.UiApplication.Application.OpenSharedParameterFile();
                // A null or empty group name becomes "Divers".
                group = string.IsNullOrEmpty(group) ? "Divers" : group;

                // Reuses the first group in the file with exactly this name, or adds a new group
                // when none matches.
                var definitionGroup = definitionFile.Groups.FirstOrDefault(g => g.Name == group) ??
                                      definitionFile.Groups.Create(group);

                // A definition with the same name in this group is returned unchanged, so the
                // type, GUID, visibility and description passed in have no effect on it.
                var parameter = definitionGroup.Definitions.FirstOrDefault(d => d.Name == name);
                if (parameter != null) return parameter;

                // Unknown or null type strings become a text parameter, as ConvertToSpecTypeId
                // falls back to text.
                var parameterType = ConvertToSpecTypeId(type);

                var opt = new ExternalDefinitionCreationOptions(name, parameterType)
                {
                    UserModifiable = isModifiable,
                    Description = description ?? "",
                    GUID = Guid.Parse(guid),
                    Visible = isVisible,
                    HideWhenNoValue = hideWhenNoValue
                };
                parameter = definitionGroup.Definitions.Create(opt);
                return parameter;
            }
            catch (Exception e)
            {
                TaskDialog.Show(Dialogs.ErrorLabel, e.Message);
                return null;
            }
        }

        /// <summary>
        /// Создание общего файла в случае его отсутствия
        /// </summary>
        private static void CreateSharedParameterFile()
        {
            var appPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // The file name carries RibbonController.ValueVersion; a value X gives
            // SharedParametersX.txt in the roaming application data folder.
            var sharedParameterFileName = "SharedParameters" + RibbonController.ValueVersion;

            var pathToNewFile = Path.Combine(appPath, sharedParameterFileName + ".txt");

            // File.Create overwrites an existing file of the same name, so each call starts from a
            // file holding only the single "#" byte written below, and any groups added earlier
            // are gone.
            using (var sr = File.Create(pathToNewFile))
            {
                var text = new UTF8Encoding(true).GetBytes("#");
                sr.Write(text, 0, text.Length);
            }

            // Pointing the application at the new file makes the later OpenSharedParameterFile
            // calls read and write this file.
            RevitApi.UiApplication.Application.SharedParametersFilename = pathToNewFile;
        }

        /// <summary>
        /// Метод получения типа данных параметра
        /// </summary>
        /// <returns>ForgeTypeId</returns>
        private static ForgeTypeId ConvertToSpecTypeId(string type)
        {
            // Matching is exact and case-sensitive; any other string, null included, maps to
            // SpecTypeId.String.Text, so a misspelled type yields a text parameter without an
            // error.
            return type switch
            {
                "AREA" => SpecTypeId.Area,
                "ELECTRICAL_CURRENT" => SpecTypeId.Current,
                "ELECTRICAL_ILLUMINANCE" => SpecTypeId.Illuminance,
                "ELECTRICAL_POTENTIAL" => SpecTypeId.ElectricalPotential,
                "HVAC_AIR_FLOW" => SpecTypeId.AirFlow,
                "HVAC_COEFFICIENT_OF_HEAT_TRANSFER" => SpecTypeId.HeatTransferCoefficient,
                "HVAC_POWER" => SpecTypeId.HvacPower,
                "HVAC_PRESSURE" => SpecTypeId.HvacPressure,
                "HVAC_TEMPERATURE" => SpecTypeId.HvacTemperature,
                "INTEGER" => SpecTypeId.Int.Integer,
                "LENGTH" => SpecTypeId.Length,
                "MASS" => SpecTypeId.Mass,
                "MASS_DENSITY" => SpecTypeId.MassDensity,
                "NUMBER" => SpecTypeId.Number,
                "STRUCTURAL_FREQUENCY" => SpecTypeId.StructuralFrequency,
                "TEXT" => SpecTypeId.String.Text,
                "VOLUME" => SpecTypeId.Volume,
                "YESNO" => SpecTypeId.Boolean.YesNo,
                _ => SpecTypeId.String.Text,
            };
        }

        /// <summary>
        /// Метод привязки общего параметра
        /// </summary>
        /// <param name="app">Приложение</param>
        /// <param name="name">Имя параметра</param>
        /// <param name="cats">Набор категорий</param>
        /// <param name="group">Группа параметров</param>
        /// <param name="inst">true - привязка по экземпляру, false - по типу</param>
        public static void AttachSharedParameter(Autodesk.Revit.ApplicationServices.Application app, string name, CategorySet cats, ForgeTypeId group,
            bool inst)
        {
            // Searches every group of the current shared parameter file for definitions with this
            // exact name and uses the first match; when there is no match it throws with the
            // localized invalid-name message.
            var definitions = app.OpenSharedParameterFile()
               .Groups.SelectMany(g => g.Definitions.Cast<ExternalDefinition>())
               .Where(d => d.Name == name)
               .ToList();
            if (definitions == null || definitions.Count == 0)
                throw new Exception(Exceptions.InvalidNameInput);

            var definition = definitions.First();
            var uiApp = new UIApplication(app);
            // The binding is added to the document that is active in the UI.
            var uiDoc = uiApp.ActiveUIDocument;
            var document = uiDoc.Document;

            // Rebuilds the category set from the document's own Category objects, keeping only
            // those contained in cats; categories in cats that the document's settings do not list
            // are dropped.
            var builtCats = document.Settings.Categories
                .Cast<Category>()
                .Where(cats.Contains)
                .Aggregate(new CategorySet(), (set, cat) => { set.Insert(cat); return set; });

            // inst selects an instance binding, otherwise a type binding; both cover the rebuilt
            // categories.
            var binding = inst
                ? (Binding)app.Create.NewInstanceBinding(builtCats)
                : app.Create.NewTypeBinding(builtCats);

            // Changing ParameterBindings needs an open transaction, which CreateJsonParameter
            // provides.
            document.ParameterBindings.Insert(definition, binding, group);
        }

        /// <summary>
        /// Метод преобразования строковых значений пользовательских общих параметров
        /// </summary>
        /// <returns>ForgeTypeId</returns>
        private static ForgeTypeId GetGroupTypeId(string groupName)
        {
            // The name is upper-cased first, so "pg_text" and "PG_TEXT" both map to
            // GroupTypeId.Text; an unknown name throws ArgumentException, and a null name throws
            // before the switch is reached.
            return groupName.ToUpper() switch
            {
                "PG_CONSTRUCTION" => GroupTypeId.Construction,
                "PG_GEOMETRY" => GroupTypeId.Geometry,
                "PG_GRAPHICS" => GroupTypeId.Graphics,
                "PG_IDENTITY_DATA" => GroupTypeId.IdentityData,
                "PG_MATERIALS" => GroupTypeId.Materials,
                "PG_MECHANICAL" => GroupTypeId.Mechanical,
                "PG_PLUMBING" => GroupTypeId.Plumbing,
                "PG_STRUCTURAL" => GroupTypeId.Structural,
                "PG_TEXT" => GroupTypeId.Text,
                "PG_TITLE" => GroupTypeId.Title,
                "PG_VISIBILITY" => GroupTypeId.Visibility,
                "PG_ENERGY_ANALYSIS" => GroupTypeId.EnergyAnalysis,
                "PG_ELECTRICAL" => GroupTypeId.Electrical,
                "PG_FIRE_PROTECTION" => GroupTypeId.FireProtection,
                "PG_DATA" => GroupTypeId.Data,
                "PG_ANALYSIS_RESULTS" => GroupTypeId.AnalysisResults,
                "PG_PHASING" => GroupTypeId.Phasing,
                "PG_STRUCTURAL_ANALYSIS" => GroupTypeId.StructuralAnalysis,
                "PG_ADSK_MODEL_PROPERTIES" => GroupTypeId.AdskModelProperties,
                "PG_GENERAL" => GroupTypeId.General,
                "PG_IFC" => GroupTypeId.Ifc,
                "PG_OVERALL_LEGEND" => GroupTypeId.OverallLegend,
                "PG_REBAR_ARRAY" => GroupTypeId.RebarArray,
                "PG_STRUCTURAL_SECTION_GEOMETRY" => GroupTypeId.StructuralSectionGeometry,
                _ => throw new ArgumentException("Unknown parameter group: " + groupName),
            };
        }


        /// <summary>
        /// Метод создающий общий параметр по шаблону JSON фала
        /// </summary>
        public static void CreateJsonParameter()
        {
            // File replacement, definition creation and binding all happen under this one
            // transaction; an exception from GetGroupTypeId or AttachSharedParameter leaves the
            // using block without Commit, so none of the document changes are kept.
            using (var t = new Transaction(RevitApi.Document, Transactions.SetParameter))
            {
                t.Start();
                // Runs before the loop so that each CreateSharedParameter call below writes into
                // the newly created file.
                CreateSharedParameterFile();

                foreach (var parameterModel in JsonHandler.Parameters)
                {
                    // Skips parameters without a shared name and those whose GUID already appears
                    // among the bound parameters that CheckExistingParameters collected; ParamList
                    // must be filled before this runs.
                    if (parameterModel.SharedParameterInfo.Name == null ||
                        GetRevitParameter.ParamList.Any(x => x.Guid == parameterModel.SharedParameterInfo.ParameterGuid))
                        continue;
                    var builtInCategories = new List<BuiltInCategory>();

                    // Each parameter gets the categories of its own classifications only.
                    foreach (var categoryName in from classificationInfo in JsonHandler.Classifications
                                                 where parameterModel.Classifications.Contains(classificationInfo.ClassificationInfo.Name.En)
                                                 from categoryName in classificationInfo.Categories
                                                 select categoryName)
                    {
                        // A category name that fails to parse is left out.
                        if (Enum.TryParse(categoryName, out BuiltInCategory category))
                            builtInCategories.Add(category);
                    }


                    var sharedParameterInfo = parameterModel.SharedParameterInfo;

                    // A flag counts as true only when it equals 1; 0 or any other number gives
                    // false.
                    var isUserModifiable = sharedParameterInfo.UserModifiable == 1;
                    var isVisible = sharedParameterInfo.IsVisible == 1;
                    var isHideWhenNoValue = sharedParameterInfo.IsHideWhenNoValue == 1;
                    // The group is resolved before the definition is created, so an unknown group
                    // name ends the whole run through the exception in GetGroupTypeId.
                    var parameterGroupType = GetGroupTypeId(parameterModel.ParameterProperties.Group);


                    // The definition takes its name from SharedParameterInfo.Name and its file
                    // group from the English group name, while the binding below looks the
                    // definition up by ParameterInfo.Name.En.
                    var paramDefinition = CreateSharedParameter(
                        sharedParameterInfo.Name, sharedParameterInfo.Group.En, sharedParameterInfo.DataType
                        , isUserModifiable, isVisible, isHideWhenNoValue
                        , sharedParameterInfo.ParameterGuid, sharedParameterInfo.Description?.En
                        );

                    // Every parameter that gets a definition is bound by instance, since the last
                    // argument is true.
                    if (paramDefinition != null)
                        AttachSharedParameter(
                            RevitApi.UiApplication.Application, parameterModel.ParameterInfo.Name.En
                            , CategoriesDictionary.CategorySet(builtInCategories), parameterGroupType, true);
                }

                t.Commit();
            }
        }
    }
}
