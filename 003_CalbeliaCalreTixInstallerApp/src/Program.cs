/*
 * Starts the installer. It logs to a UTF-16 file in the temp folder and lets only one copy run at
 * a time through a named mutex. It then reads a version, a temp path and an optional update flag
 * from the command line and hands them to frmAnimation. The form's setup check runs before any
 * window exists, and the message loop starts only when that check allows the install. When the
 * check refuses, or the arguments are missing, Main returns without showing a form. Every log
 * write swallows its own errors, so a locked log file never stops the install.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Text;
using System.IO;

namespace Calbelia.CalreTix.InstallerApp
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            string tempPath = System.IO.Path.GetTempPath();
            // Main and frmAnimation.LogEvent both append to this file, so their entries interleave
            // in call order.
            string destFile = tempPath + "GarlanixPresenter.log";
            try
            {
                string logEntryWhole = "\r\n- - - - -     TorviRix: at the start     - - - - -\r\n";
                System.IO.File.AppendAllText(destFile, logEntryWhole, System.Text.Encoding.Unicode);
            }
            catch (Exception)
            {
            }

            Mutex singleInstanceMutex;
            bool createdNew = false;
            // createdNew comes back false when another process already owns the named mutex. The
            // owning instance holds it for its whole run.
            singleInstanceMutex = new Mutex(true, "LogPresentationInstaller", out createdNew);

            // A second copy shows its message and returns before it reads any arguments.
            if (createdNew == false)
            {
                try
                {
                    string logEntryWhole = "- - - - -     TorviRix: another instance running, quitting installation\r\n";
                    System.IO.File.AppendAllText(destFile, logEntryWhole, System.Text.Encoding.Unicode);
                }
                catch (Exception)
                {
                }

                MessageBox.Show(Properties.Resources.strAnotherInstance, Properties.Resources.strMsgTitle);
                Application.Exit();
                return;
            }

            string strVersion = "empty";
            string strTempPath = "empty";
            bool bSwUpdate = false;
            // GetCommandLineArgs puts the executable path at index 0, so the version is at 1, the
            // temp path at 2 and the optional flag at 3. A run with two arguments logs a count of
            // 3.
            string[] commandLineParams = Environment.GetCommandLineArgs();

            string logEntry = "number of command line parameters = "+Convert.ToString(commandLineParams.Count(), 10) + "\r\n";
            try
            {
                System.IO.File.AppendAllText(destFile, logEntry, System.Text.Encoding.Unicode);
            }
            catch (Exception)
            {
            }

            // Did we receive parameters 1 and 2? (if nothing received, we captured the path of the application itself)
            if (commandLineParams.Count()>=3 && !String.IsNullOrEmpty(commandLineParams[1]) && !String.IsNullOrEmpty(commandLineParams[2]))
            {
                // The flag counts only when it equals "downloadupdate=yes" exactly, case included.
                // The argument line is logged only when this fourth argument is present.
                if (commandLineParams.Count() >= 4 && !String.IsNullOrEmpty(commandLineParams[3]))
                {
                    string logEntry2 = "cmd line params = " + commandLineParams[1]+ " " + commandLineParams[2] + " " + commandLineParams[3] + "\r\n";
                    try
                    {
                        System.IO.File.AppendAllText(destFile, logEntry2, System.Text.Encoding.Unicode);
                    }
                    catch (Exception)
                    {
                    }

                    bSwUpdate = (commandLineParams[3] == "downloadupdate=yes");
                }

                strVersion = commandLineParams[1];
                strTempPath = commandLineParams[2];

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                frmAnimation MainForm = new frmAnimation();
                // Sets the thread cultures before the form's Load handler reads its localized
                // strings.
                MainForm.ConfigureLocalization();
                // Runs the setup check synchronously and stores the version, path and mode flags
                // on the form. Load depends on those flags, so this call has to come before
                // Application.Run.
                if (MainForm.ShouldProceedWithInstall(strVersion, strTempPath, bSwUpdate))
                {
                    try
                    {
                        string logEntry2 = "- - - - -     TorviRix: Starting installation\r\n";
                        System.IO.File.AppendAllText(destFile, logEntry2, System.Text.Encoding.Unicode);
                    }
                    catch (Exception)
                    {
                    }
                    Application.Run(MainForm);
                }
                else
                {
                    try
                    {
                        string logEntry2 = "- - - - -     TorviRix: Quitting installation\r\n";
                        System.IO.File.AppendAllText(destFile, logEntry2, System.Text.Encoding.Unicode);
                    }
                    catch (Exception)
                    {
                    }
                    Application.Exit();
                }
            }
            // Keeps the mutex reachable until Main ends, so the garbage collector cannot finalize
            // it and free the name while the form is running.
            GC.KeepAlive(singleInstanceMutex);
        }
    }
}
