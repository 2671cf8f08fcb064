// Stand-in for the Revit API's application and UI parts (Autodesk.Revit.ApplicationServices, .Creation, .UI):
// a plain host that lets the add-ins run outside Revit. The example host drives it through the members
// marked "host".
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application(string versionNumber)
    {
        public string VersionNumber { get; } = versionNumber;
        public string SharedParametersFilename { get; set; } = string.Empty;
        public Creation.Application Create { get; } = new();

        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;
        public event EventHandler<DocumentSavingEventArgs> DocumentSaving;

        /// <summary>host: the document shown in the active view.</summary>
        public Document ActiveDocument { get; private set; }

        /// <summary>Null when no file is set or the file does not exist, as Revit answers.</summary>
        public DefinitionFile OpenSharedParameterFile() =>
            File.Exists(SharedParametersFilename) ? new DefinitionFile(SharedParametersFilename) : null;

        /// <summary>host: makes the document active and tells the add-ins it was opened.</summary>
        public void Open(Document document)
        {
            ActiveDocument = document;
            DocumentOpened?.Invoke(this, new DocumentOpenedEventArgs(document));
        }

        /// <summary>host: tells the add-ins the active document is being saved.</summary>
        public void Save() => DocumentSaving?.Invoke(this, new DocumentSavingEventArgs(ActiveDocument));
    }
}

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        public CategorySet NewCategorySet() => new();
        public InstanceBinding NewInstanceBinding(CategorySet categories) => new(categories);
        public TypeBinding NewTypeBinding(CategorySet categories) => new(categories);
    }
}

namespace Autodesk.Revit.UI
{
    using Application = ApplicationServices.Application;

    public enum Result { Succeeded, Failed, Cancelled }

    /// <summary>
    /// Empty here, whereas Revit's ElementSet is a collection of elements that a command may fill.
    /// </summary>
    public class ElementSet;

    public class ExternalCommandData(UIApplication application)
    {
        public UIApplication Application { get; } = application;
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    /// <summary>Shows a dialog: the stand-in prints it.</summary>
    public static class TaskDialog
    {
        /// <summary>
        /// Returns nothing here, whereas Revit's TaskDialog.Show waits for the user to close the
        /// dialog and returns a TaskDialogResult.
        /// </summary>
        public static void Show(string title, string mainInstruction) =>
            Console.WriteLine($"[TaskDialog] {title}: {mainInstruction}");
    }

    public class Selection
    {
        /// <summary>
        /// Always a new empty list here, so code that reads the selection sees nothing selected;
        /// Revit returns the ids of the elements the user has selected.
        /// </summary>
        public ICollection<ElementId> GetElementIds() => new List<ElementId>();
    }

    public class UIDocument(Document document)
    {
        public Document Document { get; } = document;
        public Selection Selection { get; } = new();
    }

    public class UIApplication(Application application)
    {
        internal static readonly Dictionary<Guid, DockablePane> Panes = new();

        public Application Application { get; } = application;

        public UIDocument ActiveUIDocument =>
            Application.ActiveDocument is null ? null : new UIDocument(Application.ActiveDocument);

        public event EventHandler<ViewActivatingEventArgs> ViewActivating;
        public event EventHandler<IdlingEventArgs> Idling;

        public DockablePane GetDockablePane(DockablePaneId id) => Panes[id.Guid];
    }

    public class ControlledApplication
    {
        public event EventHandler<EventArgs> ApplicationInitialized;

        /// <summary>host: every add-in has started and the panes are made.</summary>
        public void Initialize(Application sender) => ApplicationInitialized?.Invoke(sender, EventArgs.Empty);
    }

    public class UIControlledApplication(UIApplication uiApplication)
    {
        internal UIApplication UiApplication { get; } = uiApplication;
        public ControlledApplication ControlledApplication { get; } = new();

        public void CreateRibbonTab(string tabName) =>
            Windows.ComponentManager.Ribbon.Tabs.Add(new Windows.RibbonTab { Id = tabName, Title = tabName });

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            var panel = new Windows.RibbonPanel { Source = { Title = panelName } };
            Windows.ComponentManager.Ribbon.FindTab(tabName).Panels.Add(panel);
            return new RibbonPanel(panel, panelName);
        }

        /// <summary>
        /// The provider is ignored here, so SetupDockablePane is never called and no pane content
        /// is built; Revit calls the provider to set up the pane.
        /// </summary>
        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider) =>
            UIApplication.Panes[id.Guid] = new DockablePane(title);
    }

    public class DockablePaneId(Guid guid)
    {
        public Guid Guid { get; } = guid;
    }

    public class DockablePaneProviderData
    {
        public object FrameworkElement { get; set; }
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }

    /// <summary>A registered pane; the stand-in renders none and only keeps whether it is shown.</summary>
    public class DockablePane(string title)
    {
        private bool _shown;
        public string Title { get; } = title;
        public bool IsShown() => _shown;
        public void Show() => _shown = true;
        public void Hide() => _shown = false;
    }

    public abstract class RibbonItemData(string name, string text)
    {
        public string Name { get; } = name;
        public string Text { get; set; } = text;
    }

    public class PushButtonData(string name, string text, string assemblyName, string className) : RibbonItemData(name, text)
    {
        public string AssemblyName { get; } = assemblyName;
        public string ClassName { get; } = className;
    }

    public class RibbonItem(RibbonItemData data, Windows.RibbonItem item)
    {
        public string Name => data.Name;
        public string ToolTip { get => item.ToolTip as string; set => item.ToolTip = value; }
    }

    public class PushButton(PushButtonData data, Windows.RibbonItem item) : RibbonItem(data, item);

    /// <summary>Revit's wrapper of an AdWindows panel, with the private members RibbonExtensions reaches.</summary>
    public class RibbonPanel(Windows.RibbonPanel panel, string name)
    {
        private readonly Windows.RibbonPanel m_RibbonPanel = panel;
        public string Name { get; } = name;

        private RibbonItem addItemToRowPanel(Windows.RibbonRowPanel rowPanel, RibbonItemData data)
        {
            var button = new Windows.RibbonButton { Id = data.Name, Text = data.Text, ShowText = true, Tag = data };
            rowPanel.Items.Add(button);
            return data is PushButtonData pushButtonData ? new PushButton(pushButtonData, button) : new RibbonItem(data, button);
        }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class ViewActivatingEventArgs(View currentActiveView, View newActiveView) : EventArgs
    {
        public View CurrentActiveView { get; } = currentActiveView;
        public View NewActiveView { get; } = newActiveView;
    }

    public class IdlingEventArgs : EventArgs;
}
