/*
 * Drives the installer window. Program calls ConfigureLocalization and then
 * ShouldProceedWithInstall, which runs Setup.exe in check mode and records the brand and whether
 * this run is an update. The Load handler loads the embedded fonts and lays out one of two
 * screens: a centered welcome screen with the license text and Install and Cancel captions, or,
 * for updates, a bare window around the animation control. Update runs start the animation from
 * the Shown handler without waiting for the user, while a fresh install starts it from the Install
 * click. Both paths end in ProceedWithInstall, which passes the stored values to
 * ctrlAnimation.StartProgress.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using System.Globalization;
using System.Diagnostics;
using Calbelia.CalreTix.InstallerApp.Properties;

namespace Calbelia.CalreTix.InstallerApp
{
    public partial class frmAnimation : Form
    {
        public const String InstallerExe = "Setup.exe";
        public const string BrokerExe = "CalreTix.exe";

        /// <summary>
        /// Passed to StartProgress as its time argument. It is 15 by default and becomes 24 once
        /// ShouldProceedWithInstall marks an update.
        /// </summary>
        int m_animationTime = 15;
        /// <summary>
        /// Set when the setup check returns 1 or 21, while m_SwUpdate comes from the
        /// downloadupdate=yes argument. Either flag skips the welcome screen.
        /// </summary>
        bool m_Update = false;
        bool m_SwUpdate = false;
        /// <summary>
        /// Set when the setup check returns 20 or 21. It swaps the brand name in the title and
        /// welcome text and picks which license document the link opens.
        /// </summary>
        private bool m_bCalvara = false;
        /// <summary>
        /// Set by Load for update modes and read by the Shown handler, which then starts the
        /// install without a click.
        /// </summary>
        bool bStartInstall = false;
        private string m_strVersion = string.Empty;
        private string m_strTempPath = string.Empty;
        Point m_startPoint = Point.Empty;
        /// <summary>
        /// Holds the two embedded fonts. Every Font built in this form uses Families[0], so
        /// InitBrownRegularFont and InitBrownBoldFont must run before any of them is built.
        /// </summary>
        PrivateFontCollection pfc = new PrivateFontCollection();
        /// <summary>
        /// Unmanaged blocks backing the fonts in pfc. Dispose frees them after it disposes pfc.
        /// </summary>
        List<IntPtr> m_fontMemory = new List<IntPtr>();

        public frmAnimation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Appends one line, with the same prefix as Program's entries, to the shared UTF-16 log in
        /// the temp folder. Write errors are ignored.
        /// </summary>
        public void LogEvent(string strLogEntry)
        {
            string logEntryWhole = "- - - - -     TorviRix:" + strLogEntry + "\r\n";
            string tempPath = System.IO.Path.GetTempPath();
            string destFile = tempPath + "GarlanixPresenter.log";
            try
            {
                System.IO.File.AppendAllText(destFile, logEntryWhole, System.Text.Encoding.Unicode);
            }
            catch (Exception)
            {
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            LogEvent("User cancelled, exiting");

            Application.Exit();
        }

        private void btnInstall_Click(object sender, EventArgs e)
        {
            LogEvent("User hit Install, starting the installation");

            ProceedWithInstall();
        }

        private void frmAnimation_Load(object sender, EventArgs e)
        {
            // Any exception in this handler is only traced. A failure part-way, for example while
            // loading fonts, leaves the later layout steps undone, but the form still opens.
            try
            {
                InitBrownRegularFont();
                InitBrownBoldFont();

                this.Visible = true;

                if (m_bCalvara)
                {
                    string strTitle = this.Text;
                    strTitle = strTitle.Replace("CALBELIA", "CALVARA");
                    strTitle = strTitle.Replace("Calbelia", "Calvara");
                    this.Text = strTitle;
                }

                if (m_Update || m_SwUpdate)
                {
                    if (m_SwUpdate)
                    {
                        // Places the 300 by 240 window 20 pixels in from the right and flush with
                        // the bottom of the working area, which excludes the taskbar. With a 1920
                        // by 1040 working area it lands at left 1600 and top 800.
                        Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
                        this.Width = 300;
                        this.Height = 240;
                        this.Left = workingArea.Width - this.Width - 20;
                        this.Top = workingArea.Height - this.Height;
                        ctrlAnimation.Width = 300;
                        ctrlAnimation.Height = 240;
                    }
                    else
                    {
                        Rectangle workingArea = Screen.PrimaryScreen.Bounds;
                        // Centers on the full primary screen bounds. On a 1920 by 1080 screen, an
                        // 800 by 600 form gets left 560 and top 240.
                        this.Left = workingArea.Left + ((workingArea.Width - this.Width) / 2);
                        this.Top = workingArea.Top + ((workingArea.Height - this.Height) / 2);
                    }

                    bStartInstall = true;
                }
                else
                {
                    Rectangle workingArea = Screen.PrimaryScreen.Bounds;
                    this.Left = workingArea.Left + ((workingArea.Width - this.Width) / 2);
                    this.Top = workingArea.Top + ((workingArea.Height - this.Height) / 2);

                    btnInstall.Font = new Font(pfc.Families[0], 11F, FontStyle.Bold, GraphicsUnit.Point);
                    lblInstall.Font = new Font(pfc.Families[0], 11F, FontStyle.Bold, GraphicsUnit.Point);
                    btnCancel.Font = new Font(pfc.Families[0], 11F, FontStyle.Bold, GraphicsUnit.Point);
                    lblCancel.Font = new Font(pfc.Families[0], 11F, FontStyle.Bold, GraphicsUnit.Point);

                    this.pnlEula.Left = (this.Width - pnlEula.Width) / 2;

                    string welcomeMessage = Resources.strWelcome;
                    if (!string.IsNullOrEmpty(welcomeMessage))
                    {
                        if (m_bCalvara)
                        {
                            welcomeMessage = welcomeMessage.Replace("CALBELIA", "CALVARA");
                            welcomeMessage = welcomeMessage.Replace("Calbelia", "Calvara");
                        }
                        lblWelcomeTitle.Font = new Font(pfc.Families[0], 30F, FontStyle.Bold, GraphicsUnit.Point);
                        // Any {0} in the resource text becomes a line break.
                        lblWelcomeTitle.Text = string.Format(welcomeMessage, Environment.NewLine);
                    }

                    string userEULAMessage = Resources.strUserAgreement;

                    if (!string.IsNullOrEmpty(userEULAMessage))
                    {
                        string curCulture = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                        List<string> bigHeightLanguages = new List<string> { "zh", "ja" };
                        if (bigHeightLanguages.Contains(curCulture))
                        {
                            llblEulaMessage.Font = new Font(pfc.Families[0], 16F, FontStyle.Regular);
                        }
                        else
                        {
                            llblEulaMessage.Font = new Font(pfc.Families[0], 14F, FontStyle.Regular);
                        }

                        string eulaMessage = string.Format(userEULAMessage, Environment.NewLine);
                        eulaMessage = eulaMessage.Trim();
                        // The link text sits between the last two '|' characters. With "Read
                        // |EULA| now", linkEnd is 10 and linkStart is 5. After the pipes are
                        // removed the text reads "Read EULA now", and the link covers 4 characters
                        // from index 5, which is "EULA". The mapping holds only when no other '|'
                        // comes before the pair.
                        int linkEnd = eulaMessage.LastIndexOf('|');
                        int linkStart = eulaMessage.LastIndexOf('|', linkEnd - 1);
                        eulaMessage = eulaMessage.Replace("|", "");
                        llblEulaMessage.Text = eulaMessage;
                        // A marker at index 0 fails the > 0 test, so that text is shown with no
                        // link.
                        if (linkEnd > 0 && linkStart > 0)
                        {
                            llblEulaMessage.LinkArea = new LinkArea(linkStart, linkEnd - linkStart - 1);
                        }
                    }

                    // The button's own text is cleared, and the caption is a label centered over
                    // the button, with its Click wired to the same handler. For a button at left
                    // 100 and 120 wide, a label 60 wide gets left 130.
                    btnCancel.Text = "";
                    lblCancel.Text = Resources.strCancel;
                    lblCancel.Left = btnCancel.Left + (btnCancel.Width - lblCancel.Width) / 2;
                    lblCancel.Top = btnCancel.Top + (btnCancel.Height - lblCancel.Height) / 2;

                    btnInstall.Text = "";
                    lblInstall.Text = Resources.strInstall;
                    lblInstall.Left = btnInstall.Left + (btnInstall.Width - lblInstall.Width) / 2;
                    lblInstall.Top = btnInstall.Top + (btnInstall.Height - lblInstall.Height) / 2;
                }
                this.Icon = Resources.icons;
                this.Activate();
                tmrNoMoreTopmost.Enabled = true;
            }
            catch (Exception eLoad)
            {
                System.Diagnostics.Trace.TraceInformation(eLoad.Message);
                System.Diagnostics.Trace.TraceInformation(eLoad.StackTrace);
            }
        }

        /// <summary>
        /// Returns a new Font on each call, and the caller owns and disposes it.
        /// </summary>
        public Font GetFontFromResource(float fSize, bool bBold)
        {
            if (bBold)
            {
                return new Font(pfc.Families[0], fSize, FontStyle.Bold, GraphicsUnit.Point);
            }
            else
            {
                return new Font(pfc.Families[0], fSize, FontStyle.Regular, GraphicsUnit.Point);
            }
        }

        public void InitBrownRegularFont()
        {
            int byteLength = Resources.BrownPro_Regular.Length;
            byte[] fontArray = Resources.BrownPro_Regular;
            // AddMemoryFont takes a pointer to unmanaged memory, so the resource bytes are copied
            // into a CoTaskMem block first. The collection reads that block for as long as it is
            // in use, so the block is freed only when the form is disposed.
            IntPtr ptrFont = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(byteLength);
            System.Runtime.InteropServices.Marshal.Copy(fontArray, 0, ptrFont, byteLength);
            pfc.AddMemoryFont(ptrFont, byteLength);
            m_fontMemory.Add(ptrFont);
        }

        public void InitBrownBoldFont()
        {
            int byteLength = Resources.BrownPro_Bold.Length;
            byte[] fontArray = Resources.BrownPro_Bold;
            // Follows the same steps as InitBrownRegularFont for the bold face. Each call adds one
            // more block to m_fontMemory.
            IntPtr ptrFont = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(byteLength);
            System.Runtime.InteropServices.Marshal.Copy(fontArray, 0, ptrFont, byteLength);
            pfc.AddMemoryFont(ptrFont, byteLength);
            m_fontMemory.Add(ptrFont);
        }

        /// <summary>
        /// Hides the welcome panel and logo and moves the panel below the visible area. It then
        /// starts the animation over a 0 to 100 range with the stored version, path, timing and
        /// flags.
        /// </summary>
        private void ProceedWithInstall()
        {
            pnlEula.Hide();
            pctGarlanix.Hide();
            pnlEula.Top = this.Height;
            ctrlAnimation.Show();
            ctrlAnimation.StartProgress(0, 100, this.m_animationTime, m_strVersion, m_strTempPath, m_Update, m_SwUpdate, m_bCalvara);
        }

        /// <summary>
        /// An empty name leaves the culture unchanged and returns false. A name that is not a known
        /// culture makes the CultureInfo constructor throw, and that exception reaches the caller.
        /// </summary>
        public bool UpdateCurrentCulture(string culture)
        {
            if (String.IsNullOrEmpty(culture))
                return false;

            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            return true;
        }

        public bool UpdateCurrentUiCulture(string culture)
        {
            if (String.IsNullOrEmpty(culture))
                return false;

            System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            return true;
        }

        /// <summary>
        /// With UseAppCultureInfo set, both cultures come from the application settings. Otherwise
        /// both are set from the name of the thread's CurrentCulture, so the UI culture, which
        /// picks the strings shown in Load, ends up equal to it.
        /// </summary>
        public void InitializeCultures()
        {
            if (Settings.Default.UseAppCultureInfo)
            {
                UpdateCurrentCulture(Settings.Default.AppCulture);
                UpdateCurrentUiCulture(Settings.Default.AppUICulture);
            }
            else
            {
                UpdateCurrentCulture(System.Threading.Thread.CurrentThread.CurrentCulture.ToString());
                UpdateCurrentUiCulture(System.Threading.Thread.CurrentThread.CurrentCulture.ToString());
            }
        }

        /// <summary>
        /// Must run before the form loads, because the Load handler reads localized strings under
        /// the thread's UI culture.
        /// </summary>
        public void ConfigureLocalization()
        {
            InitializeCultures();
        }

        /// <summary>
        /// Runs Setup.exe in check mode and maps its exit code. 0 leads to the welcome screen, 1
        /// marks an update, and 20 and 21 mean the same under the Calvara brand. Any value above 1
        /// after mapping, such as 99, stops the install.
        /// </summary>
        public bool ShouldProceedWithInstall(string strVersion, string strTempPath, bool bSwUpdate = false)
        {
            // Load and ProceedWithInstall read these stored values later, so this method has to
            // run before the form is shown.
            m_strTempPath = strTempPath;
            m_strVersion = strVersion;

            m_SwUpdate = bSwUpdate;
            m_startPoint.X = 400;
            m_startPoint.Y = 10;
            string logEntry;
            int result = CheckPreRequisites(strTempPath);
            logEntry =  "CheckPreRequisites returned "+Convert.ToString(result, 10);
            LogEvent(logEntry);

            // return codes 20/21 mean Calvara; translate them into 0/1
            if (result == 21)
            {
                m_bCalvara = true;
                result = 1;
            }
            else if (result == 20)
            {
                m_bCalvara = true;
                result = 0;
            }

            logEntry = "after Calvara check,  m_bCalvara = "+Convert.ToString(m_bCalvara)+", result = "+Convert.ToString(result, 10);
            LogEvent(logEntry);
            // Example: an exit code of 21 sets m_bCalvara and becomes 1. That sets m_Update,
            // raises the animation time from 15 to 24, and the method returns true.
            if (result == 1)
            {
                m_Update = true;
            }

            if (m_Update || m_SwUpdate)
            {
                m_animationTime = m_animationTime + 9;
            }

            return result <= 1;
        }

        /// <summary>
        /// Runs Setup.exe /check=yes from the given folder, blocks until it exits and returns its
        /// exit code. An empty path or a missing Setup.exe returns 0, which leads to the welcome
        /// screen. A failed start, or any exception from starting or waiting, returns 99.
        /// </summary>
        private int CheckPreRequisites(string pathPrereq)
        {
            int exitCode = 0;
            bool bRetVal = false;
            string argStr = "/check=yes";

            if (!String.IsNullOrEmpty(pathPrereq))
            {
                string filePath = Path.Combine(pathPrereq, InstallerExe);
                if (File.Exists(filePath))
                {
                    Process p = new Process();
                    p.StartInfo.FileName = filePath;
                    p.StartInfo.Arguments = argStr;
                    try
                    {
                        System.Diagnostics.Trace.TraceInformation("[IPC] Starting " + p.StartInfo.FileName);
                        bRetVal = p.Start();
                        if (bRetVal)
                        {
                            p.WaitForExit();
                            exitCode = p.ExitCode;
                        }
                        else
                        {
                            exitCode = 99;
                        }
                    }
                    catch
                    {
                        exitCode = 99;
                    }
                    p.Dispose();
                }
            }
            return exitCode;
        }

        /// <summary>
        /// Shown fires after Load, so bStartInstall is already set, and update runs start here
        /// without a click.
        /// </summary>
        private void frmAnimation_Shown(object sender, EventArgs e)
        {
            if (bStartInstall)
            {
                pnlEula.Hide();
                pctGarlanix.Hide();
                ctrlAnimation.Show();
                ProceedWithInstall();
            }
        }

        private void llblEulaMessage_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens one of two license documents, chosen by brand, through the shell's default
            // handler for the link.
            if (m_bCalvara)
            {
                System.Diagnostics.Process.Start("http://www.vendor-jp.example/presentation/eula/PresentationEULA_JP.pdf");
            }
            else
            {
                System.Diagnostics.Process.Start("http://www.vendor.example/presentation/eula/PresentationEULA.pdf");
            }
        }

        /// <summary>
        /// Disables itself first so the tick runs only once. The window then stays topmost only for
        /// the timer's 400 ms interval after Load.
        /// </summary>
        private void tmrNoMoreTopmost_Tick(object sender, EventArgs e)
        {
            tmrNoMoreTopmost.Enabled = false;
            TopMost = false;
        }

        protected void ReallyCenterToScreen()
        {
        }//ReallyCenterToScreen
    }
}
