/*
 * Fills the shared properties view model with the parameter rows that fit a Revit element
 * selection, and installs the row filter for its list view. Both public extension methods get
 * candidate rows by category through FilterByCategory. FilterByCategory matches JsonHandler's
 * classifications and parameters against the ribbon's current phase and discipline values. The
 * view then runs FilterDiscipline or FilterMultipleDiscipline on each row to apply the user's
 * BIM-use and classification choices.
 */
using Autodesk.Revit.DB;
using PropertiesTool.Controllers;
using PropertiesTool.Licensing;
using PropertiesTool.Mappers;
using PropertiesTool.Schemes;
using PropertiesTool.ViewModels.Objects;
using PropertiesTool.Views;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PropertiesTool.Core;

public static class BuildListParameter
{
    public static void BuildListParameterSingleCategory(this ICollection<Element> elements)
    {
        var viewModel = PropertiesToolView.PropertiesToolViewModel;
        // Only the first element's category picks the rows, and elements.First() throws when the
        // collection is empty.
        viewModel.ParameterModels = new ObservableCollection<ParametersSchemaDto>(
            FilterByCategory(((BuiltInCategory)elements.First().Category.Id.Value).ToString()));

        // Assigning Filter afterwards makes the view re-evaluate every row with FilterDiscipline
        // against the new Elements.
        viewModel.ListCollectionView.Refresh();
        viewModel.Elements = elements;
        viewModel.ListCollectionView.Filter = FilterDiscipline;
    }

    public static void BuildListParameterMultiElements(this ICollection<Element> elements)
    {
        var viewModel = PropertiesToolView.PropertiesToolViewModel;
        // An empty selection returns early and leaves the view model as it was.
        if (elements.Count == 0)
            return;
        var firstElementCategory = (BuiltInCategory)elements.First().Category.Id.Value;
        var parameters = FilterByCategory(firstElementCategory.ToString());
        // When every element shares one name and category, only the first category matters and
        // the single-element discipline filter applies.
        if (elements.All(x => x.Name == elements.First().Name && x.Category.Name == elements.First().Category.Name))
        {
            viewModel.ParameterModels = new ObservableCollection<ParametersSchemaDto>(parameters);
            viewModel.ListCollectionView.Refresh();
            viewModel.Elements = elements;
            viewModel.ListCollectionView.Filter = FilterDiscipline;
            return;
        }

        // For a mixed selection, the first category's rows are intersected with each further
        // element's rows, using ParametersSchemaDto equality. Only rows common to every category
        // remain, so walls and doors together keep just the rows listed for both.
        foreach (var element in elements.Skip(1))
        {
            var elementCategory = (BuiltInCategory)element.Category.Id.Value;
            parameters = parameters.Intersect(FilterByCategory(elementCategory.ToString())).ToList();
        }

        viewModel.ParameterModels = new ObservableCollection<ParametersSchemaDto>(parameters);
        viewModel.ListCollectionView.Refresh();
        // The mixed case uses a filter that checks classifications against every element's
        // category rather than the single selected classification.
        viewModel.ListCollectionView.Filter = FilterMultipleDiscipline;
    }

    private static List<ParametersSchemaDto> FilterByCategory(string category)
    {
        // Builds the set of English names of every classification whose Categories list contains
        // the category string, for example "OST_Walls".
        var classificationSchema = new HashSet<string>(
            JsonHandler.Classifications
                .Where(x => x.Categories.Contains(category))
                .Select(x => x.ClassificationInfo.Name.En));
        // A parameter qualifies if any of its BIM uses has a classification in that set, lists
        // RibbonController.ValueGid among its phases, and names ValueDiscipline as responsible.
        // The one parameter with the fixed English name below is always kept.
        return JsonHandler.Parameters
            .Where(parameter =>
                parameter.BimUses!.Any(bimUse =>
                    bimUse.Classification!.Any(classification =>
                        classificationSchema.Contains(classification)) &&
                    bimUse.Phases!.Contains(RibbonController.ValueGid) &&
                    bimUse.Responsible == RibbonController.ValueDiscipline)
                || parameter.ParameterInfo!.Name.En == "BIMids Classification")
            .Select(ParametersSchemaMap.Convert)
            .ToList();
    }

    private static bool FilterDiscipline(object obj)
    {
        var viewModelParameter = obj as ParametersSchemaDto;
        if (viewModelParameter is null)
            return false;
        // A row with this fixed shared-parameter GUID is always hidden.
        if (viewModelParameter.SharedParameterInfo!.ParameterGuid == "85040284-cbf5-479d-bdc0-f9ab9b714ad0")
            return false;
        // When no BIM use is selected or there are no elements, every row is hidden.
        if (PropertiesToolView.PropertiesToolViewModel.SelectedBimUseNames.Count < 1)
            return false;
        if (PropertiesToolView.PropertiesToolViewModel.Elements.Count < 1)
            return false;

        // A row is shown only if one BIM use matches a selected name, the current phase and the
        // current discipline, and also lists the selected classification.
        return viewModelParameter.BimUses!.Any(x =>
            PropertiesToolView.PropertiesToolViewModel.SelectedBimUseNames.Contains(x.Name) &&
            x.Phases.Contains(RibbonController.ValueGid) &&
            x.Responsible == RibbonController.ValueDiscipline &&
            x.Classification.Contains(PropertiesToolView.PropertiesToolViewModel.SelectedClassification));
    }

    private static bool FilterMultipleDiscipline(object obj)
    {
        var viewModelParameter = (ParametersSchemaDto)obj;
        if (viewModelParameter.SharedParameterInfo!.ParameterGuid == "85040284-cbf5-479d-bdc0-f9ab9b714ad0")
            return false;
        // This is the same BIM-use test as FilterDiscipline, minus the selected-classification
        // condition.
        var checkBimUse = viewModelParameter.BimUses!.Any(x =>
            PropertiesToolView.PropertiesToolViewModel.SelectedBimUseNames.Contains(x.Name) &&
            x.Phases.Contains(RibbonController.ValueGid) &&
            x.Responsible == RibbonController.ValueDiscipline);

        // Collects the BuiltInCategory names of all elements the view model currently holds.
        var elementCategoryNames = PropertiesToolView.PropertiesToolViewModel.Elements
            .Select(e => e.Category.BuiltInCategory.ToString()).ToList();

        // True when one of this row's classifications covers any selected category.
        var checkClassification = JsonHandler.Classifications
            .Where(c => viewModelParameter.BimUses!.Any(x => x.Classification.Contains(c.ClassificationInfo.Name.En)))
            .Any(c => c.Categories.Any(category => elementCategoryNames.Contains(category)));

        // A row needs both a matching BIM use and a classification that covers one of those
        // categories.
        return checkClassification && checkBimUse;
    }
}
