/*
 * Adds stacked rows of push buttons to Revit ribbon panels by reaching into the wrapped
 * Autodesk.Windows panel through reflection. AddStackPanel appends a new RibbonRowPanel to the
 * internal panel's items. AddPushButton then places a command button in that row through a
 * non-public Revit method, so the row must exist first. AddButtons fills a combo with text-only
 * buttons.
 */
using Autodesk.Revit.UI;
using Autodesk.Windows;
using System.Collections.Generic;
using System.Reflection;
using RibbonPanel = Autodesk.Revit.UI.RibbonPanel;
using RibbonItem = Autodesk.Revit.UI.RibbonItem;

namespace PropertiesTool.Utils;

public static class RibbonExtensions
{
    public static RibbonRowPanel AddStackPanel(this RibbonPanel panel)
    {
        // Reads the private m_RibbonPanel field; if it is not found, GetField returns null and the
        // GetValue call throws NullReferenceException.
        var ribbonPanel =
            (Autodesk.Windows.RibbonPanel)panel.GetType().GetField("m_RibbonPanel",
                BindingFlags.DeclaredOnly | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
        var stackPanel = new RibbonRowPanel();
        ribbonPanel.Source.Items.Add(stackPanel);
        return stackPanel;
    }

    public static PushButton AddPushButton<TCommand>(
        this RibbonPanel panel,
        string buttonText,
        RibbonRowPanel stackPanel)
        where TCommand : IExternalCommand, new()
    {
        var commandType = typeof(TCommand);
        // The command's full name serves as both the button's internal name and the class Revit
        // loads from the command's assembly.
        var data =
            new PushButtonData(commandType.FullName, buttonText, Assembly.GetAssembly(commandType).Location,
                commandType.FullName);
        return (PushButton)panel.AddItemToRowPanel(stackPanel, data);
    }

    private static RibbonItem AddItemToRowPanel(
        this RibbonPanel panel,
        RibbonRowPanel rowPanel,
        RibbonItemData data)
    {
        var method = panel.GetType().GetMethod("addItemToRowPanel",
            BindingFlags.DeclaredOnly | BindingFlags.NonPublic | BindingFlags.Instance);
        // Every item after the first gets a row break before it, so each button sits on its own
        // line: the first add inserts no break, and the second inserts one.
        if (rowPanel.Items.Count > 0)
        {
            rowPanel.Items.Add(new RibbonRowBreak());
        }

        return (RibbonItem)method.Invoke(panel, new object[] { rowPanel, data });
    }

    public static Autodesk.Windows.RibbonPanel GetInternal(this RibbonPanel panel)
    {
        var type = panel.GetType();
        var field = type.GetField("m_RibbonPanel", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic);
        return (Autodesk.Windows.RibbonPanel)field.GetValue(panel);
    }

    public static void AddButtons(this RibbonCombo comboBox, IEnumerable<string> items)
    {
        foreach (var item in items)
        {
            var button = new RibbonButton
            {
                Text = item,
                Size = RibbonItemSize.Standard,
                ShowText = true,
                ShowImage = false,
                Id = $"{item}_ID"
            };

            comboBox.Items.Add(button);
        }
    }
}
