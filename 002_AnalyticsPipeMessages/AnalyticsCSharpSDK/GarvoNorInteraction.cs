using System;
using System.Diagnostics;
using System.IO;

namespace AnalyticsCSharpSDK
{
    /// <summary>
    /// Finds and starts the analytics program, CalreTixAP.exe.
    /// </summary>
    public static class GarvoNorInteraction
    {
        private const string DefaultProcessName = "CalreTixAP";
        private const string DefaultExeName = "CalreTixAP.exe";

        public static bool IsProcessRunning(string processName = null)
        {
            return Process.GetProcessesByName(processName ?? DefaultProcessName).Length > 0;
        }

        /// <summary>
        /// Starts exeName from basePath; a null folder is the running program's own, a null name
        /// CalreTixAP.exe. Returns false when the program could not be started.
        /// </summary>
        public static bool StartProcess(bool showWindow, string basePath, string exeName)
        {
            var startInfo = new ProcessStartInfo(Path.Combine(basePath ?? AppDomain.CurrentDomain.BaseDirectory, exeName ?? DefaultExeName))
            {
                UseShellExecute = false,
                CreateNoWindow = !showWindow
            };
            try
            {
                return Process.Start(startInfo) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
