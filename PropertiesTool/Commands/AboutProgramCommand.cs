using Autodesk.Revit.Attributes;
using Nice3point.Revit.Toolkit.External;
using PropertiesTool.Resources;
using PropertiesTool.Views;

namespace PropertiesTool.Commands;

/// <summary>
///     External command that opens the About dialog containing product information and links.
/// </summary>
[Transaction(TransactionMode.Manual)]
public class AboutProgramCommand : ExternalCommand
{
    /// <inheritdoc />
    public override void Execute()
    {
        var aboutDialog = new AboutToolView();
        // ShowDialog blocks until the About window closes, so the command ends only after the user
        // dismisses it.
        aboutDialog.ShowDialog();
    }
}
