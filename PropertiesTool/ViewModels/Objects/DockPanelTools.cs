/*
 * Static, process-wide holder for one dockable pane and a registration flag.
 */
using Autodesk.Revit.UI;

namespace PropertiesTool.ViewModels.Objects;

public static class DockPanelTools
{
    public static DockablePane DockablePane { get; set; }
    
    public static bool DocRegister { get; set; }
}
