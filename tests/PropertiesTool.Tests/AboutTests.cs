/*
 * Pressing Plugin page with no browser to open it must print the error dialog to the captured
 * console.
 */
using Xunit;

namespace PropertiesTool.Tests;

public class AboutTests
{
    [Fact]
    public void PluginPageShowsAnErrorWhenNoBrowserOpensIt()
    {
        using var session = new Session();
        session.Host.Press("Plugin page");

        Assert.Contains("[TaskDialog] Error: Unable to open the plugin page.", session.Output);
    }
}
