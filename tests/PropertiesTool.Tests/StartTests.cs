/*
 * Checks the state that a bare session starts in: a new 30-day trial whose expiry ticks are stored
 * as the trial key, the ribbon tab with its panels, buttons and Version combo, and the Filters
 * panel hidden with an empty Discipline combo. A second test checks that a running trial's date is
 * read back and that a key which is not a tick count gives an expired licence.
 */
using System;
using System.Linq;
using Autodesk.Windows;
using PropertiesTool.Controllers;
using PropertiesTool.Licensing;
using Xunit;

namespace PropertiesTool.Tests;

public class StartTests
{
    [Fact]
    public void StartBuildsTheRibbonWithTheConfiguredVersionsAndStartsATrial()
    {
        using var session = new Session();

        Assert.Equal(UserRights.Trial, LicenseController.License.UserRights);
        // Dates are compared by day only, since the expiry is taken from the current time and some
        // ticks pass before the check.
        Assert.Equal(DateTime.UtcNow.AddDays(30).Date, LicenseController.License.ExpiringDate.Date);
        // The stored key is the expiry's Ticks as a decimal string, the same form that the other
        // tests pass in as a trial key.
        Assert.Equal(LicenseController.License.ExpiringDate.Ticks.ToString(), Session.StoredTrialKey());

        var tab = ComponentManager.Ribbon.FindTab("Properties Tool");
        Assert.Equal(["Properties", "Version", "Filters", "About"], tab.Panels.Select(panel => panel.Source.Title));
        // Panels[2], the Filters panel, stays hidden until Properties runs.
        Assert.False(tab.Panels[2].IsVisible);
        Assert.Equal(["Properties", "Create JSON", "About", "Plugin page"],
            session.Host.RibbonItems().OfType<RibbonButton>().Select(button => button.Text));

        var versions = session.Combo("Version");
        Assert.Equal(["2024", "2025"], Session.Texts(versions));
        Assert.Equal("2024", versions.Current.Text);
        Assert.Empty(session.Combo("Discipline").Items);
    }

    [Fact]
    public void ARunningTrialIsRestoredAndAnUnreadableKeyIsExpired()
    {
        var expiring = DateTime.UtcNow.Date.AddDays(3);
        using (new Session(expiring.Ticks.ToString()))
        {
            Assert.Equal(UserRights.Trial, LicenseController.License.UserRights);
            // The exact value is compared here, since a date at midnight survives the round trip
            // through ticks unchanged.
            Assert.Equal(expiring, LicenseController.License.ExpiringDate);
        }

        // A key that does not parse as ticks gives an expired licence.
        using (new Session("not a date"))
            Assert.Equal(UserRights.Expired, LicenseController.License.UserRights);
    }
}
