/*
 * Presses Properties in a session on a project and checks the effects on the document's bindings,
 * on the shared-parameter file, on the ribbon and on the dockable pane. The tests cover a first
 * run, a parameter the project already binds, an expired trial, storing and restoring the picked
 * filters across a save and a reopen, and a family document.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Windows;
using Nice3point.Revit.Extensions;
using PropertiesTool.Core;
using PropertiesTool.Core.ExtensibleStorage;
using PropertiesTool.ViewModels.Objects;
using Xunit;

namespace PropertiesTool.Tests;

public class PropertiesTests
{
    /// <summary>
    /// This file is read back after Properties has run. The 2024 in its name matches the version
    /// that the Version combo selects at start.
    /// </summary>
    private static readonly string SharedParameterFile = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SharedParameters2024.txt");

    [Fact]
    public void PropertiesCreatesAndBindsTheSharedParametersFillsTheFiltersAndShowsThePalette()
    {
        using var session = new Session();
        session.Host.Open("Tower.rvt");
        session.Host.Press("Properties");

        Assert.DoesNotContain("[Revit]", session.Output);
        var document = session.Host.Application.ActiveDocument;
        var bindings = document.ParameterBindings.ToList();
        // The built-in Phase Created has no shared name and is not created.
        Assert.Equal(["BIMids Classification", "Fire Rating", "Load Bearing"], bindings.Select(b => b.Key.Name));
        var fireRating = (ExternalDefinition)bindings[1].Key;
        Assert.Equal(new Guid("3d2f6b1c-8a4e-4f7b-9c21-5e6a7b8c9d01"), fireRating.GUID);
        Assert.Equal("BIMids", fireRating.OwnerGroup.Name);
        Assert.Equal(GroupTypeId.FireProtection, document.ParameterBindings.GetGroup(fireRating));
        var binding = Assert.IsType<InstanceBinding>(bindings[1].Value);
        // The four categories are compared sorted, so the binding's internal order does not
        // matter.
        Assert.Equal(["Doors", "Floors", "Walls", "Windows"], binding.Categories.Cast<Category>().Select(c => c.Name).OrderBy(n => n));
        // Load Bearing is classified as Walls only, so it gets only the Walls classification's categories.
        Assert.Equal(["Floors", "Walls"], ((ElementBinding)bindings[2].Value).Categories.Cast<Category>().Select(c => c.Name).OrderBy(n => n));

        var lines = File.ReadAllLines(SharedParameterFile);
        // lines[1] is the GROUP row that gives group id 1 its name. The file's row order is fixed,
        // so these indexes are part of the check.
        Assert.Equal("GROUP\t1\tBIMids", lines[1]);
        // The PARAM columns are tab-separated: GUID, name, data type, an empty data category,
        // group id 1, visible 1, description, user-modifiable 1 and hide-when-no-value 0.
        Assert.Equal("PARAM\t7a1b2c3d-4e5f-4a6b-8c7d-9e0f1a2b3c4d\tLoad Bearing\tYESNO\t\t1\t1\tLoad Bearing\t1\t0", lines[4]);

        // The filter combos are filled from the parameter data, with two disciplines and two
        // phases.
        Assert.Equal(["Architecture", "Structure"], Session.Texts(session.Combo("Discipline")));
        Assert.Equal(["Construction", "Design"], Session.Texts(session.Combo("Phase")));
        Assert.True(DockPanelTools.DockablePane.IsShown());
        // Panels[2] is the Filters panel, which is hidden at start and shown once Properties has
        // run.
        Assert.True(ComponentManager.Ribbon.FindTab("Properties Tool").Panels[2].IsVisible);
    }

    [Fact]
    public void AParameterTheProjectAlreadyBindsIsNotCreatedAgain()
    {
        using var session = new Session();
        var application = session.Host.Application;
        session.Host.Open("Tower.rvt");
        // A fresh temp file takes the place of the shared-parameter file, so the existing
        // definition is created outside the file the tool writes.
        application.SharedParametersFilename = Path.GetTempFileName();
        var existing = application.OpenSharedParameterFile().Groups.Create("Existing").Definitions.Create(
            new ExternalDefinitionCreationOptions("Fire Rating", SpecTypeId.String.Text) { GUID = new Guid("3d2f6b1c-8a4e-4f7b-9c21-5e6a7b8c9d01") });
        // The project already binds Fire Rating with the same GUID, but with a text type and under
        // the Data group.
        application.ActiveDocument.ParameterBindings.Insert(existing, new InstanceBinding(new CategorySet()), GroupTypeId.Data);

        session.Host.Press("Properties");

        Assert.DoesNotContain("[Revit]", session.Output);
        // The tool skips creating Fire Rating, so its own shared-parameter file has no entry for
        // it.
        Assert.DoesNotContain("Fire Rating", File.ReadAllText(SharedParameterFile));
        // The parameter list ends up with one entry, typed text as the existing definition is.
        Assert.Equal(SpecTypeId.String.Text, GetRevitParameter.ParamList.Single().Type);
        // The existing binding stays first, and the two bindings the tool adds follow it.
        Assert.Equal(["Fire Rating", "BIMids Classification", "Load Bearing"],
            application.ActiveDocument.ParameterBindings.Select(b => b.Key.Name));
    }

    [Fact]
    public void AnExpiredTrialRefusesPropertiesAndDoesNothingElse()
    {
        // Yesterday's date as ticks makes the stored trial already expired when the add-in starts.
        using var session = new Session(DateTime.UtcNow.Date.AddDays(-1).Ticks.ToString());
        session.Host.Open("Tower.rvt");
        session.Host.Press("Properties");

        Assert.Contains("[TaskDialog] License warning: The trial version has expired.", session.Output);
        // The refusal stops everything else: no bindings are made and the pane stays hidden.
        Assert.Empty(session.Host.Application.ActiveDocument.ParameterBindings);
        Assert.False(DockPanelTools.DockablePane.IsShown());
    }

    [Fact]
    public void SavingStoresThePickedFiltersUnderTheVersionAndOpeningRestoresThem()
    {
        using var session = new Session();
        var host = session.Host;
        host.Open("Tower.rvt");
        host.Press("Properties");
        var projectInformation = host.Application.ActiveDocument.ProjectInformation;

        // Nothing is stored until both a discipline and a phase are picked.
        host.Save();
        // Saving before any picks leaves the state field unset.
        Assert.Null(projectInformation.LoadEntity<string>(Storage.GetRibbonSchema(), Storage.RibbonStateField));

        host.Pick("Discipline", "Structure");
        host.Pick("Phase", "Construction");
        host.Save();
        Assert.Equal("2024", projectInformation.LoadEntity<string>(Storage.GetRibbonSchema(), Storage.RibbonVersionField));
        // The state is a JSON object keyed by version, holding the picked discipline and phase in
        // that order.
        Assert.Equal("{\"2024\":[\"Structure\",\"Construction\"]}",
            projectInformation.LoadEntity<string>(Storage.GetRibbonSchema(), Storage.RibbonStateField));

        // These picks are not saved, so reopening must bring back the saved ones.
        host.Pick("Discipline", "Architecture");
        host.Pick("Phase", "Design");
        // Opening the same document again must restore the saved Structure and Construction over
        // the unsaved picks.
        host.Open("Tower.rvt");

        Assert.DoesNotContain("[Revit]", session.Output);
        Assert.Equal("Structure", session.Combo("Discipline").Current.Text);
        Assert.Equal("Construction", session.Combo("Phase").Current.Text);
    }

    [Fact]
    public void AFamilyDocumentDisablesTheTab()
    {
        using var session = new Session();
        session.Host.Open("Door.rfa");

        // Opening a family file (.rfa) leaves every panel of the tab disabled.
        Assert.All(ComponentManager.Ribbon.FindTab("Properties Tool").Panels, panel => Assert.False(panel.IsEnabled));
    }
}
