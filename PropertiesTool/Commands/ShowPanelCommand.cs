/*
 * Runs as the Revit command that opens or closes the properties dock panel: it stops with a
 * warning when the license has expired, otherwise reloads the parameter configuration for the
 * current version, saves and refreshes the ribbon state, then toggles the pane.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using CommunityToolkit.Mvvm.DependencyInjection;
using Nice3point.Revit.Toolkit.External;
using PropertiesTool.Controllers;
using PropertiesTool.Core;
using PropertiesTool.Licensing;
using PropertiesTool.Resources.Localization;
using PropertiesTool.ViewModels.Objects;

namespace PropertiesTool.Commands;

/// <summary>
///     External command entry point
/// </summary>
[Transaction(TransactionMode.Manual)]
public class ShowPanelCommand : ExternalCommand
{
    public override void Execute()
    {
        // An expired license returns here before any parameter or ribbon work runs.
        if (LicenseController.License.UserRights == UserRights.Expired)
        {
            TaskDialog.Show(Dialogs.LisenceWarningLabel, Dialogs.TrialVersionExpiredMessage);
            return;
        }

        GenerateParameters();

        RibbonController.SaveRibbonState(Document, RibbonController.ValueVersion);
        RibbonController.UpdateRibbon(Document);

        ToggleDockPanel();
    }

    /// <summary>
    ///     Toggle the visibility of the Dock Panel
    /// </summary>
    private void ToggleDockPanel()
    {
        if (DockPanelTools.DockablePane.IsShown())
        {
            RibbonController.HideDock();
            return;
        }

        RibbonController.ShowDock();
    }

    private static void GenerateParameters()
    {
        // The configuration schema is read first, then existing Revit parameters are checked, then
        // the JSON parameter file is created from that comparison.
        ReadParameter();
        GetRevitParameter.CheckExistingParameters();
        CompareParameter.CreateJsonParameter();
    }

    private static void ReadParameter()
    {
        var dataPath = DirectoryHandler.GetConfigurationFile(RibbonController.ValueVersion);
        JsonHandler.GetConfigurationSchema(dataPath);
    }
}
