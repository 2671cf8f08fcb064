/*
 * Sets the add-in up when Revit starts. It hands the UI application to RevitApi, creates the
 * handler that ribbon actions run through, waits for the licence check, then builds one ribbon tab
 * with four panels. It stores the version and discipline combos in static properties of
 * RibbonController, which also receives the version combo's change events. The palette is
 * registered under a fixed id at startup, Revit asks SetupDockablePane for its page, and once
 * Revit has initialized, the pane is looked up and kept in DockPanelTools.
 */
using System;
using System.Threading.Tasks;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using Nice3point.Revit.Toolkit.External;
using Nice3point.Revit.Toolkit.External.Handlers;
using PropertiesTool.Commands;
using PropertiesTool.Controllers;
using PropertiesTool.Core;
using PropertiesTool.Utils;
using PropertiesTool.ViewModels.Objects;
using PropertiesTool.Views;
using Strings = PropertiesTool.Resources.Localization.Application;

namespace PropertiesTool;

/// <summary>
///     Application entry point: starts the licence, builds the ribbon and registers the palette.
/// </summary>
public class Application : ExternalApplication, IDockablePaneProvider
{
    /// <summary>
    /// Registration and the later lookup both use this id, so they must stay the same value.
    /// </summary>
    private static readonly DockablePaneId PaneId = new(new Guid("E3B1A4C2-6D1F-4C55-9A57-3F0C1A2B7D10"));

    /// <summary>
    ///     Runs ribbon actions where the Revit API may be called.
    /// </summary>
    public static ActionEventHandler ExternalHandler { get; private set; }

    /// <summary>
    ///     The discipline and phase panel, shown only while the palette is.
    /// </summary>
    public static Autodesk.Windows.RibbonPanel RibbonPanelDiscipline { get; private set; }

    public override void OnStartup()
    {
        RevitApi.UiApplication = UiApplication;
        ExternalHandler = new ActionEventHandler();

        // Run off Revit's thread so the awaits inside cannot wait for it.
        Task.Run(() => LicenseController.InitializeAsync(Environment.UserName)).GetAwaiter().GetResult();

        CreateRibbon();

        // Registering with this instance makes Revit call SetupDockablePane here when it builds
        // the pane.
        Application.RegisterDockablePane(PaneId, Strings.PanelTitle, this);
        // The pane can only be fetched after Revit has finished initializing, so the lookup waits
        // for this event.
        Application.ControlledApplication.ApplicationInitialized += (_, _) =>
            DockPanelTools.DockablePane = UiApplication.GetDockablePane(PaneId);

        RibbonController.EnableDockMonitor();
    }

    /// <summary>
    ///     Revit calls this when it makes the pane.
    /// </summary>
    public void SetupDockablePane(DockablePaneProviderData data)
    {
        // A new page is made on each call, but every page binds to the one static view model, so
        // they all show the same state.
        data.FrameworkElement = new PropertiesToolView();
    }

    private void CreateRibbon()
    {
        Application.CreateRibbonTab(Strings.TabName);

        var panel = Application.CreateRibbonPanel(Strings.TabName, Strings.PanelName);
        var stackPanel = panel.AddStackPanel();
        panel.AddPushButton<ShowPanelCommand>(Strings.PropButtonName, stackPanel).ToolTip = Strings.PropButtonToolTip;
        panel.AddPushButton<CreateJsonCommand>(Strings.CreateJsonButtonName, stackPanel).ToolTip = Strings.CreateJsonButtonToolTip;

        RibbonController.VersionPanel = Application.CreateRibbonPanel(Strings.TabName, Strings.InternalVersionPanelButtonLabel);
        RibbonController.RibbonComboVersion = AddCombo(RibbonController.VersionPanel, Strings.InternalVersionPanelButtonLabel, Strings.RibbonPanelBimUseToolTip);
        RibbonController.RibbonComboVersion.AddButtons(DirectoryHandler.GetVersions());
        // The first version is selected before the handlers are attached, so this initial choice
        // raises no change handling. An empty version list makes Items[0] throw.
        RibbonController.RibbonComboVersion.Current = RibbonController.RibbonComboVersion.Items[0];
        RibbonController.RibbonComboVersion.CurrentChanging += RibbonController.OnVersionChanging;
        RibbonController.RibbonComboVersion.CurrentChanged += RibbonController.OnVersionChanged;

        var disciplinePanel = Application.CreateRibbonPanel(Strings.TabName, Strings.RibbonPanelDisciplineTitle);
        RibbonController.RibbonComboDiscipline = AddCombo(disciplinePanel, Strings.RibbonPanelDisciplineChoice, Strings.RibbonPanelDisciplineFilterToolTip);
        RibbonController.RibbonComboGid = AddCombo(disciplinePanel, Strings.RibbonPanelDisciplinePhase, Strings.RibbonPanelDisciplinePhaseToolTip);
        // The Autodesk.Windows form of the panel is kept so its visibility can be switched later.
        // It starts hidden.
        RibbonPanelDiscipline = disciplinePanel.GetInternal();
        RibbonPanelDiscipline.IsVisible = false;

        var aboutPanel = Application.CreateRibbonPanel(Strings.TabName, Strings.AboutPanelName);
        var aboutStackPanel = aboutPanel.AddStackPanel();
        aboutPanel.AddPushButton<AboutProgramCommand>(Strings.AboutPanelName, aboutStackPanel);
        aboutPanel.AddPushButton<AboutPluginCommand>(Strings.HelpButtonName, aboutStackPanel).ToolTip = Strings.HelpButtonToolTip;
    }

    /// <summary>
    /// Each call puts its one combo in a new stack panel and returns the combo, so the caller can
    /// keep it.
    /// </summary>
    private static RibbonCombo AddCombo(Autodesk.Revit.UI.RibbonPanel panel, string text, string toolTip)
    {
        var combo = new RibbonCombo { Text = text, ShowText = true, ToolTip = toolTip };
        panel.AddStackPanel().Items.Add(combo);
        return combo;
    }
}
