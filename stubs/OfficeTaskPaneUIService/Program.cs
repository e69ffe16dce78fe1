// Stand-in for the programs of Telbeno's that the add-in starts and then looks for by name: OfficeTaskPaneUIService.exe,
// the process that hosts Telbeno's task panes (started at load with the add-in's id), and, built under that name,
// ResearchBrowser.exe, Telbeno's research browser (started from the Outlook 2007 toolbar). This stand-in only stays up
// while the process that started it runs, so that the add-in finds it; the panes themselves live in the add-in here.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

internal static class Program
{
    private static int Main(string[] args)
    {
        Console.WriteLine(typeof(Program).Assembly.GetName().Name + " stand-in started" + (args.Length > 0 ? " for add-in " + args[0] : string.Empty));
        var stat = File.ReadAllText("/proc/self/stat");
        int parent = int.Parse(stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1]);
        while (Directory.Exists("/proc/" + parent))
        {
            Thread.Sleep(500);
        }

        return 0;
    }
}
