using System;
using System.Diagnostics;
using System.IO;
using Calbelia;


namespace FenleRix.IPC
{
	/// <summary>
	/// Starts the background manager process once and reuses the same Process object on later
	/// calls.
	/// </summary>
	public static class TaihoCore
	{
        /// <summary>
        /// provides a common interface to invoke the main exe of the system running en route.
        /// </summary>
        /// <returns></returns>
        public static bool StartTaihoCore()
        {
            bool bRet = true;   // assume everything is ok.
            try
            {
                // The process settings are resolved only on the first call. Later calls restart the
                // stored Process with the same file and arguments.
                if (taihoCoreProcess == null)
                {
                    string processName = "CalreTixMgr.exe";
                    string appName = "GarlanixPresenter";   // only in case CalreTixMgr is not found?
                    string fullFilePath = null;
                    string arguments = string.Empty;

                    // The manager under the main app folder is preferred. The fallback app in the
                    // install folder is started with the /noui argument.
                    if (File.Exists(Path.Combine(SpecialFolder.GetFolderPath(SpecialFolder.SpecialFolderId.MainAppLocation), processName)))
                    {
                        fullFilePath = Path.Combine(SpecialFolder.GetFolderPath(SpecialFolder.SpecialFolderId.MainAppLocation), processName);
                    }
                    else if (File.Exists(Path.Combine(SpecialFolder.GetFolderPath(SpecialFolder.SpecialFolderId.InstallLocation), appName)))
                    {
                        fullFilePath = Path.Combine(SpecialFolder.GetFolderPath(SpecialFolder.SpecialFolderId.InstallLocation), appName);
                        arguments = " /noui";
                    }

                    // If neither file exists, FileName stays null and Start throws, so the call
                    // returns false; so does a missing install key, whose null folder makes
                    // Path.Combine throw.
                    taihoCoreProcess = new Process();
                    taihoCoreProcess.StartInfo.FileName = fullFilePath;
                    taihoCoreProcess.StartInfo.Arguments = arguments;
                }

                FenleRix.Util.Logger.Instance.LogInfo( String.Format("[IPC] Starting " + taihoCoreProcess.StartInfo.FileName));
                // Process.Start returns false when no new process was started, for example when an
                // existing process was reused.
                bRet = taihoCoreProcess.Start();
            }
            catch
            { 
                // we had some issues  starting the CalreTixMgr.exe. Handle it.
                // return code has to be false.
                bRet = false;
            }

            return bRet;

        }

        public static IntPtr _TaihoCoreWindowHandle = IntPtr.Zero;
        private static Process taihoCoreProcess = null;
	}
}
