/*
 * Drives a WPF property panel for the Revit elements assigned to Elements. Setting Elements builds
 * the parameter list through extension methods, reads classification options from the JSON schema,
 * fills each parameter model with a shared value or a "varies" marker, and loads the BIM use
 * checkboxes once from the configuration file. The IsChecked command rebuilds the list for the
 * ticked BIM uses and reads the values again. ParameterModels feeds a grouped, sorted collection
 * view, which is refreshed when the classification or the BIM use selection changes.
 * OnElementsChanged sets the private classification fields, and the later comparisons in the same
 * call read them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Nice3point.Revit.Extensions;
using PropertiesTool.Controllers;
using PropertiesTool.Core;
using PropertiesTool.Resources.Localization;
using PropertiesTool.Schemes;
using PropertiesTool.ViewModels.Objects;

namespace PropertiesTool.ViewModels
{
    public sealed partial class PropertiesToolViewModel : ObservableObject
    {
        /// <summary>
        /// Classification options offered to the user. They are rebuilt from the schema for each
        /// element and replaced by a marker entry when a multi-selection mixes categories or
        /// classifications.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<string> _classification = [];

        /// <summary>
        /// Assigning this runs OnElementsChanged, which does the full reload. IsChecked and
        /// RetrieveSelectedClassificationValue read it afterwards.
        /// </summary>
        [ObservableProperty]
        private ICollection<Element> _elements;

        /// <summary>
        /// Default WPF view over ParameterModels. OnParameterModelsChanged replaces it and sets its
        /// grouping and sorting.
        /// </summary>
        [ObservableProperty]
        private ICollectionView _listCollectionView;

        /// <summary>
        /// Rows shown in the panel. Each reassignment runs OnParameterModelsChanged, which rebuilds
        /// the view.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ParametersSchemaDto> _parameterModels = [];

        /// <summary>
        /// Each change is written into the classification model's Value through
        /// OnSelectedClassificationChanged.
        /// </summary>
        [ObservableProperty]
        private string _selectedClassification;

        /// <summary>
        /// Built-in category of the element ReadClassifications visited last, used to filter the
        /// schema classifications.
        /// </summary>
        private BuiltInCategory _enumCategory;
        /// <summary>
        /// Parameter model carrying the classification GUID. It stays null until
        /// ReadClassifications finds one, so selection changes are ignored before then.
        /// </summary>
        private ParametersSchemaDto _classificationInstance;
        /// <summary>
        /// Set only when more than one element is selected, and read only in that case.
        /// </summary>
        private bool _isSameClassification;
        private bool _isSameElements;
        /// <summary>
        /// Display name of the classification parameter. IsSameClassification matches on this
        /// definition name, not on the GUID.
        /// </summary>
        private string _classificationName;

        /// <summary>
        /// BIM uses shown as checkbox items. GetBimUses loads them only while this collection is
        /// empty.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<BimUseDto> _bimUses = [];

        /// <summary>
        /// The single ticked BIM use. It is cleared when none is ticked and left unchanged when
        /// several are ticked.
        /// </summary>
        [ObservableProperty]
        private BimUseDto _selectedBimUse;

        /// <summary>
        /// Names of the ticked BIM uses. When this is empty at the end of OnElementsChanged, the
        /// parameter list is cleared.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<string> _selectedBimUseNames = [];

        /// <summary>
        /// Assigning through the property, not the field initializer, runs
        /// OnParameterModelsChanged, so ListCollectionView exists before any Refresh call.
        /// </summary>
        public PropertiesToolViewModel()
        {
            ParameterModels = [];
        }

        /// <summary>
        /// For each element, when a classification model exists, lists the schema classifications
        /// whose Categories contain the element's built-in category name and then resolves a
        /// selection. With exactly one option and an empty parameter on the first element, that
        /// option becomes both the model value and the selection; otherwise the stored value is
        /// read back. Classification is replaced on every pass, so the last element's category
        /// decides the final list.
        /// </summary>
        private void ReadClassifications(ICollection<Element> elements)
        {
            foreach (var element in elements)
            {
                _enumCategory = element.Category.BuiltInCategory;
                if (ClassificationParameterExist())
                {
                    List<string> categoryNames = JsonHandler.Classifications.Where(u => u.Categories.Contains(_enumCategory.ToString()))
                        .Select(schema => schema.ClassificationInfo.Name.En).ToList();

                    Classification = new ObservableCollection<string>(categoryNames);

                    ParameterModels.FirstOrDefault(u => u.SharedParameterInfo.ParameterGuid == "85040284-cbf5-479d-bdc0-f9ab9b714ad0").ParameterInfo.ParameterBuiltInInfo = new ParameterBuiltInInfo { IsBuiltIn = true };
                    // Kept so OnSelectedClassificationChanged can write later selections into this
                    // model.
                    _classificationInstance = ParameterModels.FirstOrDefault(u => u.SharedParameterInfo.ParameterGuid == "85040284-cbf5-479d-bdc0-f9ab9b714ad0");
                    var classificationModel = ParameterModels.FirstOrDefault(u => u.SharedParameterInfo.ParameterGuid == "85040284-cbf5-479d-bdc0-f9ab9b714ad0");

                    if (Classification.Count == 1)
                    {
                        // The stored value comes from the first selected element only, even when
                        // several are selected.
                        Parameter parameter = Elements.First().get_Parameter(Guid.Parse("85040284-cbf5-479d-bdc0-f9ab9b714ad0"));
                        // The property pattern covers both a missing parameter (null) and a
                        // parameter with no value.
                        if (parameter is not { HasValue: true })
                        {
                            if (classificationModel != null) classificationModel.Value = Classification.FirstOrDefault();
                            SelectedClassification = Classification.FirstOrDefault() ?? string.Empty;
                        }
                        else if (classificationModel != null)
                        {
                            RetrieveSelectedClassificationValue(classificationModel);
                        }
                    }
                    else if (classificationModel != null)
                    {
                        RetrieveSelectedClassificationValue(classificationModel);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the classification value from the first element. An empty value falls back to the
        /// first option, or to empty when there are none. A marker value is replaced only when
        /// exactly one option exists. Example: "" with options [A, B] gives A; the
        /// ClassificationSelected marker with [A, B] stays the marker.
        /// </summary>
        private void RetrieveSelectedClassificationValue(ParametersSchemaDto parameterModel)
        {
            // Guards First() below against an empty selection.
            if (Elements.Count == 0)
                return;

            var parameter = parameterModel.GetParameter(Elements.First());
            SelectedClassification = parameter.GetParameterValue();

            if (SelectedClassification == "" || SelectedClassification == ToolPaletteDialog.ClassificationSelected || SelectedClassification == ToolPaletteDialog.CategorySelected)
                if (Classification.Count == 1 || SelectedClassification == "")
                {
                    // With no choice the value stays empty.
                    SelectedClassification = Classification.FirstOrDefault() ?? string.Empty;
                }
        }

        /// <summary>
        /// Gates ReadClassifications: true when any parameter model carries the classification
        /// GUID.
        /// </summary>
        private bool ClassificationParameterExist()
        {
            return ParameterModels.Any(x => x.SharedParameterInfo.ParameterGuid == "85040284-cbf5-479d-bdc0-f9ab9b714ad0");
        }

        /// <summary>
        /// Compares category display names against the first element's. Example: wall, wall, door
        /// returns false at the door. OnElementsChanged calls it only with more than one element.
        /// </summary>
        private bool IsSameElements(ICollection<Element> elements)
        {
            var category = elements.First().Category.Name;
            foreach (var element in elements)
                if (element.Category.Name != category)
                {
                    return false;
                }

            return true;
        }

        /// <summary>
        /// Takes the first element's classification by definition name and treats an empty value as
        /// the first offered option. It then returns false at the first later element whose
        /// parameter has a different value. Elements with no value are not compared. Example: first
        /// empty with options [A], second A gives true; second B gives false.
        /// </summary>
        private bool IsSameClassification(ICollection<Element> elements)
        {
            var firstElement = elements.First();
            var filterClassification = string.Empty;
            foreach (Parameter parameter in firstElement.Parameters)
                if (parameter.Definition.Name == _classificationName)
                {
                    if (parameter.HasValue) filterClassification = parameter.AsString();

                    if (filterClassification == "")
                    {
                        filterClassification = Classification.FirstOrDefault() ?? string.Empty;
                    }
                }

            // Skip(1) because the first element was already read above.
            foreach (var elem in elements.Skip(1))
                foreach (Parameter collectionParameter in elem.Parameters)
                    if (collectionParameter.Definition.Name == _classificationName && collectionParameter.HasValue)
                    {
                        var sortClassification = collectionParameter.AsString();
                        if (filterClassification != sortClassification)
                        {
                            return false;
                        }
                    }

            return true;
        }

        /// <summary>
        /// True when the parameter's data type is a measurable spec according to SpecUtils.IsSpec.
        /// </summary>
        private bool HasDisplayUnitType(Parameter parameter)
        {
            return SpecUtils.IsSpec(parameter.Definition.GetDataType());
        }

        /// <summary>
        /// For every parameter model, collects the matching parameter from each element and merges
        /// them into one displayed value. It also sets HasValue, read-only state and the editor
        /// template. Each model runs inside its own try block, so one failure shows a dialog and
        /// the loop moves on to the next model.
        /// </summary>
        private void ReadParameterValues(ICollection<Element> elements)
        {
            foreach (var parameterModel in ParameterModels)
                try
                {
                    Parameter[] parameters = elements.Select(element => parameterModel.GetParameter(element))
                        .Where(parameter => parameter != null).ToArray();

                    // For a built-in, non-classification model whose first parameter is empty,
                    // looks up the built-in parameter by enum name on the first element. That
                    // single parameter is used only if its HasValue differs. Enum.Parse throws on
                    // an unknown name, and the catch below handles it.
                    if (parameters.Length != 0 && parameterModel.SharedParameterInfo != null && parameterModel.SharedParameterInfo.ParameterGuid != "85040284-cbf5-479d-bdc0-f9ab9b714ad0" && parameterModel.ParameterInfo.ParameterBuiltInInfo.IsBuiltIn)
                        if (!parameters.First().HasValue && !string.IsNullOrEmpty(parameterModel.ParameterInfo.ParameterBuiltInInfo.BuiltInName))
                        {
                            var builtInParameter = (BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), parameterModel.ParameterInfo.ParameterBuiltInInfo.BuiltInName);
                            Element element = RevitApi.Document.GetElement(elements.First().Id);
                            Parameter parameterById = element.FindParameter(builtInParameter);
                            if (parameterById is not null && parameterById.HasValue != parameters.First().HasValue) parameters = [parameterById];
                        }

                    // True only if every found parameter has a value; All on an empty array also
                    // yields true.
                    parameterModel.HasValue = parameters.All(parameter => parameter.HasValue);

                    //Обработка параметра Phase
                    if (parameterModel.SharedParameterInfo.ParameterGuid == "82f23098-02e1-404f-b128-552604776c15")
                    {
                        // Every Phase element in the document is appended to the expected values,
                        // and names already present are skipped, so repeated reads add no
                        // duplicates.
                        var phases = new FilteredElementCollector(RevitApi.Document)
                            .OfCategory(BuiltInCategory.OST_Phases) // Фильтруем по категории "Стадии"
                            .OfClass(typeof(Phase))
                            .ToElements();

                        foreach (Element phase in phases)
                            if (!parameterModel.ExpectedValues.En.Contains(phase.Name))
                            {
                                parameterModel.ExpectedValues.En.Add(phase.Name);
                            }
                    }

                    // No element has this parameter, so only the editor is chosen, by the same
                    // priority as below. Only the text box gets the not-assigned marker, and value
                    // reading is skipped.
                    if (parameters.Length == 0)
                    {
                        if (parameterModel.ExpectedValues.En.Count > 0)
                        {
                            parameterModel.Template = Enums.Template.ComboBox;
                        }
                        else if (parameterModel.SharedParameterInfo.DataType == "YESNO")
                        {
                            parameterModel.Template = Enums.Template.CheckBox;
                        }
                        else
                        {
                            parameterModel.Template = Enums.Template.TextBox;
                            parameterModel.Value = ToolPaletteDialog.NotAssignedParameter;
                        }

                        continue;
                    }

                    // Read-only state is taken from the first element's parameter only.
                    parameterModel.IsReadOnly = parameters[0].IsReadOnly;

                    // A yes/no data type switches the model to the checkbox template; the
                    // classification model is excluded.
                    if (parameters[0].Definition.GetDataType() == SpecTypeId.Boolean.YesNo &&
                        parameterModel.SharedParameterInfo.ParameterGuid != "85040284-cbf5-479d-bdc0-f9ab9b714ad0")
                        parameterModel.SharedParameterInfo.DataType = "YESNO";

                    var displayedValue = GetParameterValue(parameters);

                    parameterModel.SetDisplayedValue(displayedValue);

                    // Template priority: expected values give a combo box, otherwise YESNO gives a
                    // checkbox, otherwise a text box.
                    if (parameterModel.ExpectedValues.En.Count > 0)
                    {
                        parameterModel.Template = Enums.Template.ComboBox;
                    }
                    else if (parameterModel.SharedParameterInfo.DataType == "YESNO")
                    {
                        parameterModel.Template = Enums.Template.CheckBox;
                    }
                    else
                    {
                        parameterModel.Template = Enums.Template.TextBox;
                    }
                }
                catch (Exception e)
                {
                    TaskDialog.Show("Error", e.Message);
                }
        }

        /// <summary>
        /// Folds the parameters into one string. The first parameter's text becomes the reference,
        /// and the first differing one turns the result into the Varies marker and stops the loop.
        /// A parameter without a value counts as an empty string. Example: "10 mm", "10 mm" gives
        /// "10 mm"; "10 mm" followed by no value gives Varies. An empty sequence returns null.
        /// </summary>
        private static string GetParameterValue(IEnumerable<Parameter> parameters)
        {
            string parameterValue = null;

            foreach (Parameter parameter in parameters)
            {
                string elementValue = string.Empty;

                if (parameter.HasValue)
                    switch (parameter.StorageType)
                    {
                        case StorageType.Double:
                            // AsValueString gives formatted text in the document's display units
                            // rather than the raw internal number.
                            elementValue = parameter.AsValueString();
                            break;
                        case StorageType.Integer:
                            // Integers are shown raw, so a yes/no value appears as 0 or 1.
                            elementValue = parameter.AsInteger().ToString();
                            break;
                        case StorageType.String:
                            elementValue = parameter.AsString();
                            break;
                        case StorageType.ElementId:
                            // Shown as formatted text rather than the raw id number.
                            elementValue = parameter.AsValueString();
                            break;
                        case StorageType.None:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                // Null means no reference has been taken yet, which keeps it distinct from an
                // empty string.
                if (parameterValue == null)
                {
                    parameterValue = elementValue;
                    continue;
                }

                if (elementValue != parameterValue)
                {
                    parameterValue = ToolPaletteDialog.Varies;
                    break;
                }
            }

            return parameterValue;
        }

        /// <summary>
        /// Loads the configuration for RibbonController.ValueVersion, then collects BIM use names
        /// across all parameter schemas. Duplicate names are dropped and every item starts
        /// unticked. Without a configuration path, BimUses is left unchanged.
        /// </summary>
        private void GetBimUses()
        {
            var items = new List<BimUseDto>();
            var configPath = DirectoryHandler.GetConfigurationFile(RibbonController.ValueVersion);

            if (string.IsNullOrEmpty(configPath))
                return;

            JsonHandler.GetConfigurationSchema(configPath);

            foreach (ParametersSchema parametersSchema in JsonHandler.Parameters)
                foreach (BimUse bimUse in parametersSchema.BimUses)
                    if (items.All(x => x.Name != bimUse.Name))
                    {
                        items.Add(new BimUseDto { Name = bimUse.Name, IsChecked = false });
                    }

            BimUses = new ObservableCollection<BimUseDto>(items);
        }

        /// <summary>
        /// Rebuilds SelectedBimUseNames from the ticked items. Several ticked use the multi-element
        /// list builder; one ticked uses the single-category builder and sets SelectedBimUse. With
        /// none ticked, only SelectedBimUse is cleared and the parameter rows stay as they are.
        /// </summary>
        [RelayCommand]
        private void IsChecked()
        {
            List<BimUseDto> selectedBimUses = BimUses.Where(w => w.IsChecked).ToList();
            // A new collection replaces the old names instead of clearing them in place.
            SelectedBimUseNames = [];

            switch (selectedBimUses.Count)
            {
                case > 1:
                    foreach (BimUseDto item in selectedBimUses) SelectedBimUseNames.Add(item.Name);
                    Elements.BuildListParameterMultiElements();
                    ReadParameterValues(Elements);
                    break;
                case 1:
                    SelectedBimUseNames.Add(selectedBimUses.First().Name);
                    SelectedBimUse = selectedBimUses.First();
                    Elements.BuildListParameterSingleCategory();
                    ReadParameterValues(Elements);
                    break;
                default:
                    SelectedBimUse = null;
                    break;
            }

            ListCollectionView.Refresh();
        }

        /// <summary>
        /// One element, or elements sharing a category name, use the single-category builder; mixed
        /// categories use the multi-element builder. Classifications are read before values, and
        /// _classificationName is taken afterwards for IsSameClassification. First requires a
        /// classification model to exist at that point.
        /// </summary>
        partial void OnElementsChanged(ICollection<Element> value)
        {
            if (value.Count == 1 || value.All(x => x.Category.Name == value.First().Category.Name)) value.BuildListParameterSingleCategory();
            else value.BuildListParameterMultiElements();

            ReadClassifications(value);
            ReadParameterValues(value);
            if (BimUses.Count == 0)
                GetBimUses();
            _classificationName = ParameterModels.First(p => p.SharedParameterInfo.ParameterGuid == "85040284-cbf5-479d-bdc0-f9ab9b714ad0").ParameterInfo.Name.En;
            // Mixed categories empty the options and leave CategorySelected as the only entry. The
            // same category with differing classifications puts ClassificationSelected before the
            // options. Example: two walls classified A and B give [ClassificationSelected, A, B]
            // with the marker selected.
            if (value.Count > 1)
            {
                _isSameClassification = IsSameClassification(Elements);
                _isSameElements = IsSameElements(Elements);
                if (!_isSameElements) Classification = new ObservableCollection<string>();
            }

            if (value.Count > 1)
                if (!_isSameElements || !_isSameClassification)
                {
                    var data = new List<string>();
                    if (!_isSameClassification && _isSameElements)
                    {
                        data.Add(ToolPaletteDialog.ClassificationSelected);
                        data.AddRange(Classification);
                        Classification = new ObservableCollection<string>(data);
                    }
                    else
                    {
                        data.Add(ToolPaletteDialog.CategorySelected);
                        Classification = new ObservableCollection<string>(data);
                    }

                    SelectedClassification = Classification.FirstOrDefault();
                }

            if (SelectedBimUseNames.Count == 0)
            {
                // Clear keeps the same collection instance, so the view stays bound while the list
                // is empty.
                ParameterModels.Clear();
            }
        }

        /// <summary>
        /// Refreshes only when a different view instance was assigned.
        /// </summary>
        partial void OnListCollectionViewChanged(ICollectionView oldValue, ICollectionView value)
        {
            if (oldValue == value) return;
            ListCollectionView.Refresh();
        }

        /// <summary>
        /// Groups rows by the English group name and sorts them by group, then by parameter name.
        /// </summary>
        partial void OnParameterModelsChanged(ObservableCollection<ParametersSchemaDto> value)
        {
            ListCollectionView = CollectionViewSource.GetDefaultView(value);
            ListCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("SharedParameterInfo.Group.En"));
            ListCollectionView.SortDescriptions.Add(new SortDescription("SharedParameterInfo.Group.En", ListSortDirection.Ascending));
            ListCollectionView.SortDescriptions.Add(new SortDescription("ParameterInfo.Name.En", ListSortDirection.Ascending));
            ListCollectionView.Refresh();
        }

        /// <summary>
        /// Ignored until ReadClassifications has found the classification model; after that the
        /// selection is written into it and the view is refreshed.
        /// </summary>
        partial void OnSelectedClassificationChanged(string value)
        {
            if (_classificationInstance == null)
                return;

            _classificationInstance.Value = value;
            ListCollectionView.Refresh();
        }
    }
}
