/*
 * Watches the Revit selection by polling it on each Idling event while the monitor is enabled.
 * When the selection differs from the previous tick, it rebuilds the properties panel's parameter
 * list. The last selection is held in a static list that is replaced on every tick. An empty
 * selection resets the panel. Other selections reach the parameter builders only when both a GID
 * and a discipline are chosen in the ribbon.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;
using PropertiesTool.Core;
using PropertiesTool.ViewModels.Objects;
using PropertiesTool.Views;

namespace PropertiesTool.Controllers;

/// <summary>
///     Manages selection monitoring in the Revit UI.
/// </summary>
public static class SelectionController
{
    /// <summary>
    /// Starts empty, so the first idle tick with any selected element counts as a change.
    /// </summary>
    private static IList<Element> _previousSelection = new List<Element>();

    /// <summary>
    ///     Enables monitoring of selection changes in the Revit UI.
    /// </summary>
    public static void EnableSelectionMonitor()
    {
        // Each += adds another handler, so repeated calls without DisableSelectionMonitor in
        // between would poll more than once per idle tick.
        RevitApi.UiApplication.Idling += OnIdling;
    }

    /// <summary>
    ///     Disables monitoring of selection changes in the Revit UI.
    /// </summary>
    public static void DisableSelectionMonitor()
    {
        RevitApi.UiApplication.Idling -= OnIdling;
    }

    private static void OnIdling(object sender, IdlingEventArgs e)
    {
        if (RevitApi.UiDocument is null) return;

        var selected = RevitApi.GetSelectedElements();

        if (HasChanges(selected)) HandleSelection(selected);

        // Stored even when HandleSelection returned early for a missing GID or discipline, so that
        // selection is not processed again until it changes.
        _previousSelection = selected;
    }

    private static bool HasChanges(IList<Element> selected)
    {
        // The comparison is by position, so the same elements in a different order count as a
        // change.
        if (_previousSelection.Count != selected.Count) return true;

        for (var i = 0; i < selected.Count; i++)
            if (_previousSelection[i].Id != selected[i].Id)
                return true;

        return false;
    }

    private static void HandleSelection(IList<Element> elements)
    {
        var gid        = RibbonController.ValueGid;
        var discipline = RibbonController.ValueDiscipline;

        if (elements.Count == 0)
        {
            PropertiesToolView.PropertiesToolViewModel.ParameterModels = new ObservableCollection<ParametersSchemaDto>();

            if (PropertiesToolView.PropertiesToolViewModel.ParameterModels is not null)
            {
                PropertiesToolView.PropertiesToolViewModel.ListCollectionView
                    = CollectionViewSource.GetDefaultView(PropertiesToolView.PropertiesToolViewModel.ParameterModels);

                // Groups the fresh default view by the parameterGroup property of each row.
                PropertiesToolView.PropertiesToolViewModel.ListCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("parameterGroup"));
            }

            PropertiesToolView.PropertiesToolViewModel.Classification.Clear();

            return;
        }

        if (elements.Count == 1)
        {
            if (gid is null) return;
            if (discipline is null) return;

            BuildListParameter.BuildListParameterSingleCategory(elements);
            PropertiesToolView.PropertiesToolViewModel.ListCollectionView.Refresh();
        }
        else
        {
            if (gid is null) return;
            if (discipline is null) return;

            // Every element's category name is compared with the first one's; when all match, the
            // single-category builder handles the multi-element case too.
            var allEqual = elements.All(x => x.Category.Name == elements.First().Category.Name);

            if (allEqual)
            {
                BuildListParameter.BuildListParameterSingleCategory(elements);
                PropertiesToolView.PropertiesToolViewModel.ListCollectionView.Refresh();
            }
            else
            {
                BuildListParameter.BuildListParameterMultiElements(elements);

                PropertiesToolView.PropertiesToolViewModel.Elements = elements;
                PropertiesToolView.PropertiesToolViewModel.ListCollectionView.Refresh();
            }
        }
    }
}
