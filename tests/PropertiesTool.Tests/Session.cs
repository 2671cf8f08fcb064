using System;
using System.IO;
using System.Linq;
using Autodesk.Windows;
using Microsoft.Win32;
using RevitHost;

namespace PropertiesTool.Tests;

/// <summary>
///     A Revit session on the example host: the add-ins start from their manifests as Revit starts them, with the
///     given trial key in the registry, and the console is captured. Disposing puts the key back as it was.
/// </summary>
public sealed class Session : IDisposable
{
    private const string KeyPath = @"Software\BelnoVel\PropertiesTool";
    private const string TrialKey = "TrialExpirationDate";

    private readonly TextWriter _console = Console.Out;
    private readonly StringWriter _output = new();
    private readonly object _savedTrialKey;

    static Session()
    {
        // explorer.exe's stand-in
        var stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs"));
        Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
    }

    public Session(string trialKey = null, string input = "")
    {
        using (var key = Registry.CurrentUser.CreateSubKey(KeyPath))
        {
            _savedTrialKey = key.GetValue(TrialKey);
            SetTrialKey(key, trialKey);
        }

        Console.SetOut(_output);
        Console.SetIn(new StringReader(input));
        Host.Start(AppDomain.CurrentDomain.BaseDirectory);
    }

    public Host Host { get; } = new();
    public string Output => _output.ToString();

    public static string StoredTrialKey()
    {
        using var key = Registry.CurrentUser.OpenSubKey(KeyPath);
        return key?.GetValue(TrialKey) as string;
    }

    public RibbonCombo Combo(string text) => Host.RibbonItems().OfType<RibbonCombo>().Single(combo => combo.Text == text);

    public static string[] Texts(RibbonCombo combo) => combo.Items.Select(item => item.Text).ToArray();

    public void Dispose()
    {
        Console.SetOut(_console);
        using var key = Registry.CurrentUser.CreateSubKey(KeyPath);
        SetTrialKey(key, _savedTrialKey);
    }

    private static void SetTrialKey(RegistryKey key, object value)
    {
        if (value is null) key.DeleteValue(TrialKey, false);
        else key.SetValue(TrialKey, value);
    }
}
