// Stand-in for AdWindows (Autodesk.Windows), the ribbon behind Revit's UI: plain objects that keep the tabs,
// panels, buttons and combos the add-in builds, so the host can show and press them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Windows
{
    public enum RibbonItemSize { Standard, Large }

    public static class ComponentManager
    {
        /// <summary>host: a new Revit session starts with an empty ribbon.</summary>
        public static RibbonControl Ribbon { get; set; } = new();
    }

    public class RibbonControl
    {
        public List<RibbonTab> Tabs { get; } = new();
        public RibbonTab FindTab(string id) => Tabs.FirstOrDefault(tab => tab.Id == id);
    }

    public class RibbonTab
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public List<RibbonPanel> Panels { get; } = new();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; } = new();
        public bool IsEnabled { get; set; } = true;
        public bool IsVisible { get; set; } = true;
    }

    public class RibbonPanelSource
    {
        public string Title { get; set; }
        public List<RibbonItem> Items { get; } = new();
    }

    public class RibbonItem
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public bool ShowText { get; set; }
        public bool ShowImage { get; set; }
        public RibbonItemSize Size { get; set; }
        public object ToolTip { get; set; }
        public object Tag { get; set; }
    }

    public class RibbonButton : RibbonItem;

    public class RibbonRowBreak : RibbonItem;

    public class RibbonRowPanel : RibbonItem
    {
        public List<RibbonItem> Items { get; } = new();
    }

    public class RibbonPropertyChangingEventArgs : EventArgs;

    public class RibbonPropertyChangedEventArgs : EventArgs;

    /// <summary>A drop-down list; choosing another item raises CurrentChanging, then CurrentChanged.</summary>
    public class RibbonCombo : RibbonItem
    {
        private RibbonItem _current;

        public List<RibbonItem> Items { get; } = new();

        public event EventHandler<RibbonPropertyChangingEventArgs> CurrentChanging;
        public event EventHandler<RibbonPropertyChangedEventArgs> CurrentChanged;

        public RibbonItem Current
        {
            get => _current;
            set
            {
                if (ReferenceEquals(_current, value)) return;
                CurrentChanging?.Invoke(this, new RibbonPropertyChangingEventArgs());
                _current = value;
                CurrentChanged?.Invoke(this, new RibbonPropertyChangedEventArgs());
            }
        }
    }
}
