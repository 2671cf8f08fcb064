#pragma warning disable CA1416

using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI.Events;
using Autodesk.Windows;
using Nice3point.Revit.Extensions;
using PropertiesTool.Core;
using PropertiesTool.Core.ExtensibleStorage;
using PropertiesTool.Resources.Localization;
using PropertiesTool.Utils;
using static PropertiesTool.ViewModels.Objects.DockPanelTools;
using PropertiesTool.Views;

namespace PropertiesTool.Controllers;

/// <summary>
///     Manages ribbon state for versions and disciplines.
/// </summary>
public static class RibbonController
{
    /// <summary>
    ///     Ribbon panel for version selection.
    /// </summary>
    public static Autodesk.Revit.UI.RibbonPanel VersionPanel;

    /// <summary>
    ///     Ribbon combo for selecting project version.
    /// </summary>
    public static RibbonCombo RibbonComboVersion;

    /// <summary>
    ///     Ribbon combo for selecting discipline.
    /// </summary>
    public static RibbonCombo RibbonComboDiscipline;

    /// <summary>
    ///     Ribbon combo for selecting the GID.
    /// </summary>
    public static RibbonCombo RibbonComboGid;

    /// <summary>
    ///     Current selected GID label.
    /// </summary>
    public static string ValueGid =>
        RibbonComboGid.Current?.Text;

    /// <summary>
    ///     Currently selected discipline label.
    /// </summary>
    public static string ValueDiscipline =>
        RibbonComboDiscipline.Current?.Text;

    /// <summary>
    ///     Currently selected version label.
    /// </summary>
    public static string ValueVersion =>
        RibbonComboVersion.Current?.Text;

    /// <summary>
    ///     Enables monitoring of document and view events to update the ribbon UI.
    /// </summary>
    public static void EnableDockMonitor()
    {
        // Call this once, because each call subscribes every handler again.
        RevitApi.Application.DocumentOpened += OnDocumentOpened;
        RevitApi.Application.DocumentSaving += OnDocumentSaving;
        RevitApi.UiApplication.ViewActivating += OnViewActivating;
    }

    private static void OnDocumentOpened(object sender, DocumentOpenedEventArgs args)
    {
        // For family documents the tab panels are disabled and no ribbon state is loaded.
        if (!ValidateCurrentDocument(args.Document)) return;

        UpdateRibbon(args.Document);
    }

    private static void OnDocumentSaving(object sender, DocumentSavingEventArgs args)
    {
        // ValueVersion is read when the save happens, so whatever the combos show at that moment
        // is stored.
        SaveRibbonState(args.Document, ValueVersion);
    }

    private static void OnViewActivating(object sender, ViewActivatingEventArgs args)
    {
        // With no previous view there is no outgoing document whose state could be saved.
        if (args.CurrentActiveView is null) return;
        // Switching views inside one document keeps the pane and combos as they are; only a change
        // of document title goes further.
        if (args.CurrentActiveView.Document.Title == args.NewActiveView.Document.Title) return;

        HideDock();

        // The return value is not used; this call exists for its side effect of enabling or
        // disabling the tab panels.
        ValidateTabAvailability(args.CurrentActiveView.Document, args.NewActiveView.Document);
        // The outgoing document's state must be saved before SetupDisciplines clears the combos,
        // otherwise its discipline and GID would be lost.
        SaveRibbonState(args.CurrentActiveView.Document, ValueVersion);
        SetupDisciplines(args.NewActiveView.Document);
        RestoreRibbonState(args.NewActiveView.Document);
    }

    /// <summary>
    ///     Called before the version combo changes.
    /// </summary>
    public static void OnVersionChanging(object? sender, RibbonPropertyChangingEventArgs args)
    {
        // The version is captured now because, by the time the external handler runs, ValueVersion
        // may already return the new selection.
        var version = ValueVersion;

        // Saving opens a Transaction, which needs the valid API context that the external event
        // handler provides and a ribbon event does not.
        Application.ExternalHandler.Raise(_ =>
        {
            HideDock();
            SaveRibbonState(RevitApi.Document, version);
        });
    }

    /// <summary>
    ///     Called after the version combo has changed.
    /// </summary>
    public static void OnVersionChanged(object? sender, RibbonPropertyChangedEventArgs args)
    {
        Application.ExternalHandler.Raise(_ =>
        {
            UpdateRibbon(RevitApi.Document);
        });
    }

    /// <summary>
    ///     Updates disciplines and restores ribbon state for the active document.
    /// </summary>
    /// <param name="document">Active Revit document.</param>
    public static void UpdateRibbon(Document document)
    {
        SetupDisciplines(document);

        // Disciplines are restored for the version currently selected in the combo, not the
        // version stored in the document.
        RestoreDisciplines(document, Storage.GetRibbonSchema(), ValueVersion);
    }

    /// <summary>
    ///     Saves current discipline and GID selection.
    /// </summary>
    /// <param name="document">Active document.</param>
    /// <param name="version">Version identifier.</param>
    public static void SaveRibbonState(Document document, string version)
    {
        if (version is null) return;
        if (!document.IsValidObject) return;
        // Nothing is written without a version, for an invalid document, or for a family document.
        if (document.IsFamilyDocument) return;

        var schema = Storage.GetRibbonSchema();

        var currentDiscipline = ValueDiscipline;
        var currentGid        = ValueGid;
        
        var json              = document.ProjectInformation.LoadEntity<string>(schema, Storage.RibbonStateField);
        
        // When a combo has no selection the method returns before any transaction is opened, so
        // the document stays unchanged.
        if (currentDiscipline is null) return;
        if (currentGid is null) return;
        
        // SaveEntity modifies the document; both writes share one transaction so the stored
        // version and the state map commit together.
        using var transaction = new Transaction(document, Transactions.StateSaving);
        transaction.Start();

        // The last version is stored separately so that RestoreRibbonState can reselect it when
        // the document becomes active again.
        document.ProjectInformation.SaveEntity(schema, version,  Storage.RibbonVersionField);

        // The stored JSON maps a version to a discipline and a GID, e.g.
        // {"V2":["Structure","Design"]}.
        var stateDictionary = string.IsNullOrEmpty(json)
            ? new Dictionary<string, string[]>
            {
                { version, [currentDiscipline, currentGid] }
            }
            : JsonSerializer.Deserialize<Dictionary<string, string[]>>(json);

        // The indexer overwrites any earlier entry, so each version keeps only its latest
        // selection.
        stateDictionary![version] = [currentDiscipline, currentGid];

        document.ProjectInformation.SaveEntity(schema, JsonSerializer.Serialize(stateDictionary), Storage.RibbonStateField);
        transaction.Commit();
    }

    /// <summary>
    ///     Restores discipline and GID selection from stored state.
    /// </summary>
    /// <param name="document">Active document.</param>
    public static void RestoreRibbonState(Document document)
    {
        if (document.IsFamilyDocument) return;
        
        var schema  = Storage.GetRibbonSchema();
        var version = document.ProjectInformation.LoadEntity<string>(schema, Storage.RibbonVersionField);

        // A document that never had state saved has no version, so the combos keep their current
        // selection.
        if (string.IsNullOrEmpty(version)) return;

        var button = RibbonComboVersion.Items
            .Cast<RibbonButton>()
            .FirstOrDefault(button => button.Text == version);

        // A stored version that is no longer in the combo is ignored.
        if (button is null) return;

        RibbonComboVersion.Current = button;

        RestoreDisciplines(document, schema, version);
    }

    private static void RestoreDisciplines(Document document, Schema schema, string version)
    {
        if (version is null) return;

        var json = document.ProjectInformation.LoadEntity<string>(schema, Storage.RibbonStateField);

        if (string.IsNullOrEmpty(json)) return;

        // Index 0 holds the discipline and index 1 the GID, in the order SaveRibbonState writes
        // them.
        if (!JsonSerializer.Deserialize<Dictionary<string, string[]>>(json).TryGetValue(version, out var value))
            return;

        var disciplineButton = RibbonComboDiscipline.Items
            .Cast<RibbonButton>()
            .FirstOrDefault(button => button.Text == value[0]);

        // Each value is matched on its own, so the discipline can be restored even when the stored
        // GID no longer exists.
        if (disciplineButton is not null) RibbonComboDiscipline.Current = disciplineButton;

        var gidButton = RibbonComboGid.Items
            .Cast<RibbonButton>()
            .FirstOrDefault(button => button.Text == value[1]);

        if (gidButton is not null) RibbonComboGid.Current = gidButton;
    }

    /// <summary>
    ///     Enables or disables the ribbon tab depending on active and preview documents.
    /// </summary>
    private static bool ValidateTabAvailability(Document preview, Document current)
    {
        return ValidateCurrentDocument(current) &&
               ValidatePreviewDocument(preview, current);
    }

    /// <summary>
    ///     Validates the current active document and disables ribbon tab if it is a family document.
    /// </summary>
    private static bool ValidateCurrentDocument(Document current)
    {
        // For family documents every panel of the tab is disabled, and false tells callers to skip
        // ribbon setup.
        if (!current.IsFamilyDocument) return true;

        foreach (RibbonPanel panel in ComponentManager.Ribbon.FindTab(Resources.Localization.Application.TabName).Panels)
            panel.IsEnabled = false;

        return false;
    }

    /// <summary>
    ///     Validates the preview document and enables or disables ribbon tab based on document type.
    /// </summary>
    private static bool ValidatePreviewDocument(Document preview, Document current)
    {
        // Panels are re-enabled only when moving from a family document to a project document;
        // project-to-project switches leave them as they are.
        if (!preview.IsFamilyDocument) return true;

        if (current.IsFamilyDocument) return false;

        foreach (RibbonPanel panel in ComponentManager.Ribbon.FindTab(Resources.Localization.Application.TabName).Panels)
            panel.IsEnabled = true;

        return true;
    }

    /// <summary>
    ///     Shows the dockable pane if it is not already visible.
    /// </summary>
    public static void ShowDock()
    {
        if (DockablePane.IsShown()) return;

        Application.RibbonPanelDiscipline.IsVisible = true;

        // Selection polling runs only while the pane is shown; HideDock removes it again.
        SelectionController.EnableSelectionMonitor();

        DockablePane.Show();
    }

    /// <summary>
    ///     Hides the dockable pane if it is currently visible.
    /// </summary>
    public static void HideDock()
    {
        if (!DockablePane.IsShown()) return;

        // SetupDisciplines reads JsonHandler.Parameters, so after a hide the discipline and GID
        // combos stay empty until the parameters are filled again.
        JsonHandler.Parameters.Clear();

        SelectionController.DisableSelectionMonitor();

        PropertiesToolView.PropertiesToolViewModel.BimUses.Clear();
        PropertiesToolView.PropertiesToolViewModel.SelectedBimUse = null;
        PropertiesToolView.PropertiesToolViewModel.SelectedBimUseNames.Clear();

        Application.RibbonPanelDiscipline.IsVisible = false;

        DockablePane.Hide();
    }

    /// <summary>
    ///     Sets up the discipline ribbon combo based on active document.
    /// </summary>
    private static void SetupDisciplines(Document document)
    {
        // Both combos are cleared first, so a family document ends up with empty combos.
        RibbonComboGid.Items.Clear();
        RibbonComboDiscipline.Items.Clear();

        if (document.IsFamilyDocument) return;

        var phasesList       = new List<string>();
        var responsibleList  = new List<string>();
        var bimUsesNameList = new List<string>();

        foreach (var paletteConfig in JsonHandler.Parameters)
        foreach (var bimUse in paletteConfig.BimUses)
        {
            // The Contains checks keep names unique, in the order of their first occurrence.
            if (!bimUsesNameList.Contains(bimUse.Name))
                bimUsesNameList.Add(bimUse.Name);

            foreach (var phase in bimUse.Phases.Where(phase => !phasesList.Contains(phase)))
                phasesList.Add(phase);

            if (!responsibleList.Contains(bimUse.Responsible))
                responsibleList.Add(bimUse.Responsible);

            // List.Sort uses the current culture's string comparison, so the button order follows
            // that culture.
            phasesList.Sort();
            responsibleList.Sort();
        }

        if (phasesList.Count == 0 && responsibleList.Count == 0) return;

        // The GID combo is filled with phases and the discipline combo with the responsible
        // parties.
        RibbonComboGid.AddButtons(phasesList);
        RibbonComboDiscipline.AddButtons(responsibleList);
    }
}
