using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Telbeno.Zalsatia.Helper
{
    /// <summary>
    /// Process helpers of the add-in.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// Gets the running processes of a program, matching its name without case or ".exe".
        /// </summary>
        /// <param name="processName">The program name, e.g. "winword" or "OfficeTaskPaneUIService".</param>
        /// <returns>The processes; empty when none runs.</returns>
        public static Process[] GetProcessesByName(string processName)
        {
            // Always returns an array, never null: empty for a blank name and when no process
            // matches.
            var found = new List<Process>();
            if (string.IsNullOrWhiteSpace(processName))
            {
                return found.ToArray();
            }

            // Path.GetFileNameWithoutExtension drops any folder and the last extension, so
            // "winword.exe" and " WINWORD " both match "winword". It also cuts a dotted name like
            // "a.b" to "a".
            string name = Path.GetFileNameWithoutExtension(processName.Trim());
            foreach (Process process in Process.GetProcesses())
            {
                try
                {
                    // Reading ProcessName or /proc can fail once the process has exited. The name
                    // check runs first, so /proc is read only for processes whose own name
                    // differs.
                    if (string.Equals(process.ProcessName, name, StringComparison.OrdinalIgnoreCase) || RunsProgram(process.Id, name))
                    {
                        found.Add(process);
                        continue;
                    }
                }
                catch (InvalidOperationException)
                {
                    // The process ended while it was being read.
                }
                catch (SystemException)
                {
                    // The process cannot be read.
                }
                // Only unmatched processes are disposed here. The returned ones belong to the
                // caller, who must dispose them.
                process.Dispose();
            }
            return found.ToArray();
        }

        /// <summary>
        /// Gets whether a process runs the program through a runtime (Mono names such a process after itself): its
        /// command line, where the system shows it (/proc), holds the program's file.
        /// </summary>
        private static bool RunsProgram(int processId, string name)
        {
            string commandLineFile = "/proc/" + processId + "/cmdline";
            // Where /proc is absent, File.Exists is false and only the name match counts. cmdline
            // separates arguments with NUL characters, so each argument is tested on its own.
            return File.Exists(commandLineFile) && Array.Exists(File.ReadAllText(commandLineFile).Split('\0'),
                argument => string.Equals(Path.GetFileNameWithoutExtension(argument), name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
