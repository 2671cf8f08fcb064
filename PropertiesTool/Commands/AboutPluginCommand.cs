/*
 * Opens a fixed web page through the shell so the default browser handles it, and shows a
 * localized error dialog if that fails.
 */
using System;
using System.Diagnostics;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Nice3point.Revit.Extensions;
using Nice3point.Revit.Toolkit.External;
using PropertiesTool.Resources.Localization;

namespace PropertiesTool.Commands;

/// <summary>
///     External command that opens the plugin's web page in the default browser.
/// </summary>
[Transaction(TransactionMode.Manual)]
public class AboutPluginCommand : ExternalCommand
{
    /// <inheritdoc />
    public override void Execute()
    {
        try
        {
            // UseShellExecute must be true for a URL; without it Process.Start would try to run
            // the address as an executable file.
            Process.Start(new ProcessStartInfo
            {
                FileName        = "https://plugin-vendor.example/plugin/",
                UseShellExecute = true
            });
        }
        catch (Exception)
        {
            TaskDialog.Show(Dialogs.ErrorLabel, Dialogs.EstablishUnable);
        }
    }
}
