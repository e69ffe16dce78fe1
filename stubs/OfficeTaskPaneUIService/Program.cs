// Stand-in for OfficeTaskPaneUIService.exe, the process that hosts Telbeno's task panes for the Office add-ins: the add-in
// starts it at load with its id and looks for it by name. This stand-in only stays up while the process that started it
// runs, so that the add-in finds it; the panes themselves live in the add-in here.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

internal static class Program
{
    private static int Main(string[] args)
    {
        Console.WriteLine("OfficeTaskPaneUIService stand-in serving add-in " + (args.Length > 0 ? args[0] : "(no id)"));
        var stat = File.ReadAllText("/proc/self/stat");
        int parent = int.Parse(stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1]);
        while (Directory.Exists("/proc/" + parent))
        {
            Thread.Sleep(500);
        }

        return 0;
    }
}
