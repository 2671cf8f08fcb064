// Example host's command line: each argument is a step.
//   open:TITLE  press:TEXT  pick:COMBO=ITEM  save  print
using System;

namespace RevitHost;

public static class Program
{
    public static void Main(string[] args)
    {
        var host = new Host();
        // The manifests and add-in assemblies are read from the program's own folder. The ribbon
        // is printed once before any step runs.
        host.Start(AppDomain.CurrentDomain.BaseDirectory);
        host.Print();
        foreach (var step in args)
        {
            Console.WriteLine($"> {step}");
            // Splitting at the first colon only keeps later colons in the value, so open:a:b.rvt
            // opens a:b.rvt.
            var parts = step.Split([':'], 2);
            var value = parts.Length > 1 ? parts[1] : string.Empty;
            switch (parts[0])
            {
                case "open": host.Open(value); break;
                case "press": host.Press(value); break;
                // The combo name is the text before the first '=' and the item is the text after
                // it. Without '=', IndexOf gives -1, so both are the whole value.
                case "pick": host.Pick(value.Split('=')[0], value.Substring(value.IndexOf('=') + 1)); break;
                case "save": host.Save(); break;
                case "print": host.Print(); break;
                default: Console.WriteLine($"unknown step {step}"); break;
            }
        }
    }
}
