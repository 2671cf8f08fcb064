// Example host: does Revit's part on the stand-in of stubs/ and no more. It loads the add-ins from their
// .addin manifests, opens and saves documents, presses ribbon buttons, picks combo items and prints what
// Revit would show.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace RevitHost;

public class Host
{
    private readonly Dictionary<string, Document> _documents = new();
    private readonly List<PushButtonData> _externalTools = new();

    public Host()
    {
        ComponentManager.Ribbon = new RibbonControl();
        UiApplication = new UIApplication(Application);
    }

    public Application Application { get; } = new("2024");
    public UIApplication UiApplication { get; }

    /// <summary>Starts the add-ins of every .addin manifest in the folder; command add-ins become external tools.</summary>
    public void Start(string folder)
    {
        var controlledApplication = new UIControlledApplication(UiApplication);
        foreach (var manifest in Directory.GetFiles(folder, "*.addin").OrderBy(path => path))
        {
            var xml = new XmlDocument();
            xml.Load(manifest);
            foreach (XmlElement addIn in xml.GetElementsByTagName("AddIn"))
            {
                var assembly = Path.Combine(folder, addIn["Assembly"]!.InnerText);
                var className = addIn["FullClassName"]!.InnerText;
                if (addIn.GetAttribute("Type") == "Command")
                    _externalTools.Add(new PushButtonData(className, addIn["Text"]!.InnerText, assembly, className));
                else
                    Report(className, () => ((IExternalApplication)Assembly.LoadFrom(assembly).CreateInstance(className)).OnStartup(controlledApplication));
            }
        }

        controlledApplication.ControlledApplication.Initialize(Application);
    }

    /// <summary>Opens a document by title, or makes an open one active again; a .rfa title is a family.</summary>
    public void Open(string title)
    {
        if (!_documents.TryGetValue(title, out var document)) _documents[title] = document = new Document(title);
        Report("DocumentOpened", () => Application.Open(document));
    }

    public void Save() => Report("DocumentSaving", Application.Save);

    /// <summary>Runs the command that a ribbon button or an external tool with this text names.</summary>
    public void Press(string text)
    {
        var data = RibbonItems().Select(item => item.Tag).OfType<PushButtonData>().Concat(_externalTools)
            .FirstOrDefault(button => button.Text == text);
        if (data is null)
        {
            Console.WriteLine($"[Revit] no button {text}");
            return;
        }

        Report(text, () =>
        {
            var command = (IExternalCommand)Assembly.LoadFrom(data.AssemblyName).CreateInstance(data.ClassName);
            var message = string.Empty;
            command.Execute(new ExternalCommandData(UiApplication), ref message, new ElementSet());
        });
    }

    /// <summary>Chooses an item of the combo whose label is comboText.</summary>
    public void Pick(string comboText, string itemText)
    {
        var combo = RibbonItems().OfType<RibbonCombo>().FirstOrDefault(item => item.Text == comboText);
        var item = combo?.Items.FirstOrDefault(i => i.Text == itemText);
        if (item is null)
            Console.WriteLine($"[Revit] no item {itemText} in {comboText}");
        else
            Report(comboText, () => combo.Current = item);
    }

    public IEnumerable<Autodesk.Windows.RibbonItem> RibbonItems() =>
        ComponentManager.Ribbon.Tabs.SelectMany(tab => tab.Panels).SelectMany(PanelItems);

    /// <summary>The items of a panel, those of its row panels included.</summary>
    private static IEnumerable<Autodesk.Windows.RibbonItem> PanelItems(Autodesk.Windows.RibbonPanel panel) =>
        panel.Source.Items.SelectMany(item => item is RibbonRowPanel row ? row.Items : [item]);

    /// <summary>Prints the ribbon and the active document's parameter bindings.</summary>
    public void Print()
    {
        foreach (var tab in ComponentManager.Ribbon.Tabs)
        {
            Console.WriteLine($"Tab {tab.Title}");
            foreach (var panel in tab.Panels)
            {
                Console.WriteLine($"  Panel {panel.Source.Title}{(panel.IsEnabled ? "" : " (disabled)")}{(panel.IsVisible ? "" : " (hidden)")}");
                foreach (var item in PanelItems(panel))
                    if (item is RibbonCombo combo)
                        Console.WriteLine($"    {combo.Text}: [{string.Join(", ", combo.Items.Select(i => i.Text))}] current: {combo.Current?.Text ?? "none"}");
                    else if (item is RibbonButton)
                        Console.WriteLine($"    Button {item.Text}");
            }
        }

        foreach (var tool in _externalTools)
            Console.WriteLine($"External tool {tool.Text}");

        var license = PropertiesTool.Controllers.LicenseController.License;
        if (license is not null) Console.WriteLine($"Licence: {license.UserRights}, expires {license.ExpiringDate:yyyy-MM-dd}");

        var document = Application.ActiveDocument;
        if (document is null) return;
        Console.WriteLine($"Document {document.Title} bindings:");
        foreach (var binding in document.ParameterBindings)
            Console.WriteLine($"  {binding.Key.Name} ({(binding.Value is InstanceBinding ? "instance" : "type")}, {document.ParameterBindings.GetGroup(binding.Key).TypeId}): " +
                              string.Join(", ", ((ElementBinding)binding.Value).Categories.Cast<Category>().Select(c => c.Name)));
    }

    /// <summary>Revit reports an exception that a command or handler ends with, and goes on.</summary>
    private static void Report(string what, Action action)
    {
        try
        {
            action();
        }
        catch (Exception exception)
        {
            var cause = exception.GetBaseException();
            Console.WriteLine($"[Revit] {what} failed: {cause.GetType().Name}: {cause.Message}");
        }
    }
}
