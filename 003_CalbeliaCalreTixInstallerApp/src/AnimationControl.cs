using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Text;
using System.Timers;
using System.Threading;
using Calbelia.CalreTix.InstallerApp.Properties;
using Application = System.Windows.Forms.Application;
using System.Security.Principal;
using System.Security.AccessControl;

namespace Calbelia.CalreTix.InstallerApp
{
    public partial class AnimationControl : UserControl
    {
        private Rectangle vRect = new Rectangle(0, 0, 0, 0);
        private Color redColor = Color.FromArgb(255, 0, 0);
        private SolidBrush bBrush = new SolidBrush(Color.FromArgb(220, 253, 0));

        private float fXLoc = 0;
        private float fYLoc = 0;
        private float fWidth = 0;
        private float fHeight = 0;
        private float fIncr = 0;

        private int nStartValue = 0;
        private int nEndValue = 0;
        private int nWaitSplash = 0;

        /// <summary>
        ///  Onboarding is part of CalreTix and is a helper application for the UI.
        /// </summary>
        public const string CyriLiaExe = "CalreTixOnboarding.exe";

        private string m_strVersion = null;
        private Boolean m_SwUpdate = false;
        private Boolean m_Update = false;
        private Boolean m_InstallComplete = false;
        private Boolean bCheckForOnBoardingIsRunning = false;
        private Boolean m_bCalvara = false; // for upgrades of Calvara installs
        public AnimationControl()
        {
            InitializeComponent();

            // Double buffering avoids flicker when the ellipse is repainted every tick.
            this.SetStyle(ControlStyles.UserPaint | 
                          ControlStyles.AllPaintingInWmPaint |
                          ControlStyles.DoubleBuffer, true);
        }

        /// <summary>
        ///  Logging only as techical test is pending
        /// </summary>
        public void LogEvent(string strLogEntry)
        {
            string temppath = Path.GetTempPath();
            // GetTempPath ends with a separator, so plain concatenation places the file inside the
            // temp folder.
            string logpath = temppath + "GarlanixPresenter.log";
            string msg;
            msg = "- - - - -     TorviRix:" + strLogEntry + "\r\n";
            // Any write failure is swallowed, so logging never stops the splash.
            try
            {
                File.AppendAllText(logpath, msg, Encoding.Unicode);
            }
            catch (Exception ex)
            {
            }
        }

        private void AnimationControl_Load(object sender, System.EventArgs e)
        {
            string flagsMsg = "update flag = " + Convert.ToString(m_Update) + "   SWUpdate flag = " + Convert.ToString(m_SwUpdate);
            LogEvent(flagsMsg);
            RegisterGlobalInstallDoneEvent();

            // Parent must already be set. The control fills it from its origin.
            this.Width = this.Parent.Width;
            this.Height = this.Parent.Height;

            this.Left = 0;
            this.Top = 0;

            lblInstalling.Left = 10;
            lblInstalling.Width = this.Width - 20;
            lblMessage.Left = 10;
            lblMessage.Width = this.Width - 20;


            // This is the centre the circle grows from. It uses integer division, so odd sizes
            // lose half a pixel.
            fXLoc = this.Width / 2;
            fYLoc = this.Height / 2;

            fWidth = 0;
            fHeight = 0;
            fIncr = 0;

            // A zero-size rectangle draws nothing until the first tick.
            vRect.Width = (int)fWidth;
            vRect.Height = (int)fHeight;
            this.Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.Invalidate();
        }

        private void tmrProgress_Tick(object sender, EventArgs e)
        {
            // Hang on at 90% if install not yet complete
            int stopAtValue = nEndValue * 90 / 100;
            // With nEndValue = 100 the hold point is 90: the counter shows 91 and then stops until
            // the setup's global event sets m_InstallComplete. There is no timeout, so if the
            // event is never signalled the splash stays at 91 for good.
            if ((nStartValue > stopAtValue) && !m_InstallComplete)
            {
                return;
            }

            nStartValue += 1;

            if (nStartValue <= 100)
            {
                fXLoc -= fIncr;
                fYLoc -= fIncr;
                fWidth += 2 * fIncr;
                fHeight += 2 * fIncr;

                vRect.X = (int)fXLoc;

                vRect.Y = (int)fYLoc;

                vRect.Width = (int)fWidth;

                vRect.Height = (int)fHeight;

                if (nStartValue <= nEndValue)
                {
                    lblCounter.Text = nStartValue.ToString();
                    // This keeps the counter's right edge 6 px past lblPercent.Left as the text
                    // width changes.
                    lblCounter.Left = lblPercent.Left - (lblCounter.Width - 6);
                }
                this.Invalidate();
            }

            // Growth stops at 100, so ticks 101 to 103 change nothing and act as a short pause at
            // full size before the finish step on tick 104.
            if (nStartValue >= 104)
            {
                tmrProgress.Enabled = false;
                // Resetting the counter lets a later StartProgress call begin again.
                nStartValue = 0;

                if (m_Update || m_SwUpdate)
                {
                    lblInstalling.Text = string.Format(Resources.strUpdated, m_strVersion);

                    if (m_SwUpdate)
                    {
                        // Moving these to this.Height pushes them just past the bottom edge, which
                        // hides them without changing Visible.
                        lblCounter.Top = this.Height;
                        lblPercent.Top = this.Height;
                        lblMessage.Top = this.Height;
                        pctCheck.Visible = false;

                        btnClose.Top = this.Height;
                        btnClose.Width = this.Width;
                        btnClose.Left = 0;
                        btnClose.Visible = true;

                        btnClose.BringToFront();

                        // A 4 ms interval makes the shrink and the button slide run quickly.
                        tmrShrink.Interval = 4;
                        tmrShrink.Start();
                    }
                    else
                    {
                        tmrFade.Interval = 18;
                        tmrFade.Start();
                    }

                    // For manual update to work
                    StartAppAfterManualUpdate();
                } // end if Manual Update case
                else
                {
                    bCheckForOnBoardingIsRunning = true;
                    nWaitSplash = 0;
                    LogEvent("calling StartOnBoarding");
                    new Thread(() =>
                    {
                        // A foreground thread keeps the process alive until the onboarding launch
                        // returns, even after Application.Exit or the form closing.
                        Thread.CurrentThread.IsBackground = false;
                        StartOnBoarding();
                    }).Start();

                    tmrFade.Interval = 18;
                    tmrFade.Start();
                }
            }
        }

        /// <summary>
        /// At an 18 ms interval, more than 30 ticks is roughly half a second of delay before
        /// acting. In the onboarding case it polls until the onboarding window appears or more than
        /// 300 ticks (about 5.4 s) pass.
        /// </summary>
        private void tmrFade_Tick(object sender, EventArgs e)
        {
            if (nWaitSplash > 30)
            {
                if (m_Update)
                {
                    // Only the update case without SwUpdate reaches here, because the SwUpdate
                    // path runs tmrShrink instead of tmrFade.
                    Application.Exit();
                }
                else if (bCheckForOnBoardingIsRunning)
                {
                    if (IsOnBoardingStarted() || (nWaitSplash > 300))
                    {
                        // Restarting the count gives another 30-tick delay before the parent form
                        // closes.
                        nWaitSplash = 0;
                        bCheckForOnBoardingIsRunning = false;
                    }
                }
                else
                {
                    tmrFade.Enabled = false;
                    ParentForm.Close();
                }
            }
            nWaitSplash += 1;
        }

        /// <summary>
        /// This shrinks the circle at twice the growth rate while keeping it centred, since X and Y
        /// move by half the width change, until it is no wider than the check image.
        /// </summary>
        private void tmrShrink_Tick(object sender, EventArgs e)
        {
            if (vRect.Width > pctCheck.Width)
            {
                fXLoc += 2 * fIncr;
                fYLoc += 2 * fIncr;
                fWidth -= 4 * fIncr;
                fHeight -= 4 * fIncr;

                vRect.X = (int)fXLoc;

                vRect.Y = (int)fYLoc;

                vRect.Width = (int)fWidth;

                vRect.Height = (int)fHeight;

                this.Invalidate();

                // The close button started just below the bottom edge. It slides up 1 px per tick
                // until it is fully visible.
                if (btnClose.Top > (this.Height - btnClose.Height))
                {
                    btnClose.Top -= 1;
                }
            }
            else
            {
                tmrShrink.Enabled = false;

                // This centres the check image in the space the shrunken circle leaves.
                pctCheck.Left = (this.Width - pctCheck.Width) / 2;
                pctCheck.Top = (this.Height - pctCheck.Height) / 2;
                pctCheck.Visible = true;
            }
        }

        /// <summary>
        /// The circle is drawn during background painting so child controls paint on top of it.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);

            e.Graphics.FillEllipse(bBrush, vRect);
        }

        /// <summary>
        /// Launch previously installed CalreTix.exe with OnBoarding lanuch arguemnts.
        /// The intent here is that after the installer is done, this triggers the launch of the main UI
        /// as well, and present the OnBoarding UI, initially.
        /// 
        ///   A call to RunNE.exe is how UI is launched so it can respect state of UI (running or not).
        /// UI responds to running notificaiton event by forwading a command line or exiting.
        /// If UI is not running a full UI launch happens and then OnBoarding UI is presented.
        /// 
        /// </summary>
        private bool StartOnBoarding()
        {
            bool bLaunched = false;
            string path; // path to CalreTix.exe in program files  directory for Calbelia or Calvara
            /// signal on command line
            if (m_bCalvara)
                path = String.Format("C:\\Program Files\\Calvara\\CalreTix\\CalreTix.exe @/StartOnBoarding");
            else
                path = String.Format("C:\\Program Files\\Calbelia\\CalreTix\\CalreTix.exe @/StartOnBoarding");
            string logmsg = " OnBoarding path = " + path;
            LogEvent(logmsg);
            // This launches only when a version string was given and RunNE.exe exists. Otherwise
            // it returns false, and the caller ignores the result either way.
            if (!String.IsNullOrEmpty(m_strVersion))
            {
                string installLocation;
                if (m_bCalvara)
                    installLocation = "C:\\Program Files\\Calvara\\CalreTix\\RunNE.exe";
                else
                    installLocation = "C:\\Program Files\\Calbelia\\CalreTix\\RunNE.exe";
                if (File.Exists(installLocation))
                {
                    Process processToStart = new Process();
                    processToStart.StartInfo.FileName = installLocation; 
                    // The full CalreTix.exe path plus the @/StartOnBoarding token is
                    // passed to RunNE.exe as its argument string.
                    processToStart.StartInfo.Arguments = path;
                    try
                    {
                        Trace.TraceInformation("[IPC] Starting " + processToStart.StartInfo.FileName);
                        bLaunched = processToStart.Start();
                    }
                    catch
                    {
                        bLaunched = false;
                    }
                    processToStart.Dispose();
                }
            }
            return bLaunched;
        }

        private void RegisterGlobalInstallDoneEvent()
        {
            string eventKey = @"Global\LPresenterInstallDoneGlobal-{8644BAC0-C5C3-4a6f-B1E3-C30D7DC8ABD1}";
            Trace.TraceInformation("RegisterGlobalInstallDoneEvent() - Global Install Done event key: {0}", eventKey);

            bool createdNew;
            // Create a new security construct for unmanaged platform interop
            var eventSecurity = new EventWaitHandleSecurity();

            // Allow any user to signal the event
            Trace.TraceInformation("RegisterGlobalInstallDoneEvent() - Obtained EventWaitHandleSecurity: {0}", eventSecurity.ToString());

            // Everyone gets full control so that setup running under another account or elevated
            // token can open and set this Global\ event.
            var everyoneId = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            eventSecurity.AddAccessRule(new EventWaitHandleAccessRule(everyoneId, EventWaitHandleRights.FullControl, AccessControlType.Allow));
            Trace.TraceInformation("RegisterGlobalInstallDoneEvent() - Added EventWaitHandleAccessRule for Everyone");

            // Create the global event wait handle
            var installDoneEvent = new EventWaitHandle(false, EventResetMode.ManualReset, eventKey, out createdNew, eventSecurity);
            // If the event already exists, the existing one is opened and keeps its state. A
            // manual-reset event that is already set stays signalled, so the wait below fires at
            // once. With Timeout.Infinite and true, it waits forever and calls back only once.
            Trace.TraceInformation("RegisterGlobalInstallDoneEvent() - EventWaitHandle result (createdNew={0}): {1}", createdNew, installDoneEvent.ToString());

            // Register a wait handler for the event
            ThreadPool.RegisterWaitForSingleObject(installDoneEvent, RegisterGlobalEventInstallDone_Callback, null, Timeout.Infinite, true);
            Trace.TraceInformation("RegisterGlobalInstallDoneEvent() - Registered threadpool wait handle callback (done)");
        }

        /// <summary>
        /// This runs on a thread-pool thread. The flag only ever goes from false to true and is
        /// read by tmrProgress_Tick on the UI thread.
        /// </summary>
        private void RegisterGlobalEventInstallDone_Callback(object state, bool timedOut)
        {
            // The signal means the installer is done. That's all we need to know.
            m_InstallComplete = true;
        }

        /// <summary>
        /// The parent form must be a frmAnimation, since fonts are fetched through that cast.
        /// </summary>
        public void StartProgress(int nMinValue, int nMaxValue, int nTimeSeconds, string strVersion, string strTempPath, 
            bool bUpdate = false,
            bool bSwUpdate = false,
            bool bCalvara = false
            )
        {
            m_bCalvara = bCalvara; // affects branding
            m_strVersion = strVersion;
            m_Update = bUpdate;
            m_SwUpdate = bSwUpdate;
            new Thread(() =>
            {
                // A background thread, so exiting the splash never waits on the setup launch.
                Thread.CurrentThread.IsBackground = true;
                
                // Without a running setup the install-done event never comes, so the splash ends
                // instead of holding at 91.
                if (!StartInstallation(strVersion, strTempPath))
                {
                    LogEvent("setup was not started, exiting");
                    this.BeginInvoke(new MethodInvoker(Application.Exit));
                }
            }).Start();
            // This requires nMaxValue > nMinValue, because equal values divide by zero. For
            // example, 0..100 over 10 seconds gives a 100 ms tick.
            tmrProgress.Interval = (nTimeSeconds * 1000) / (nMaxValue - nMinValue);
            // Ticks arrive through the UI message loop, so none runs before nStartValue and
            // nEndValue are set below, even though the timer starts first.
            tmrProgress.Start();
            nStartValue = nMinValue;
            nEndValue = nMaxValue;

            // Each tick grows the width by 2 * fIncr, so after (nMax - nMin) ticks the diameter
            // equals the control's diagonal and the circle covers every corner. For example,
            // 800x600 gives a diagonal of 1000; over 100 steps fIncr is 5 and the width grows 10
            // per tick.
            fIncr = (((float)System.Math.Sqrt(this.Height * this.Height + this.Width * this.Width)) / ((nMaxValue - nMinValue) * 2));

            int extraDistance = 30;
            int extraNudge = 0;

            if (m_Update || bSwUpdate)
            {
                if (bSwUpdate)
                {
                    lblInstalling.Font = ((frmAnimation)this.ParentForm).GetFontFromResource(18.0f, true);
                    // The SwUpdate layout packs the labels tighter, with no extra gap and a 4 px
                    // upward nudge.
                    extraDistance = 0;
                    extraNudge = -4;
                }
                else
                {
                    lblInstalling.Font = ((frmAnimation)this.ParentForm).GetFontFromResource(28.0f, true);
                }

                lblCounter.Font = ((frmAnimation)this.ParentForm).GetFontFromResource(60.0f, true);
                lblPercent.Font = ((frmAnimation)this.ParentForm).GetFontFromResource(16.0f, true);
                lblMessage.Font = ((frmAnimation)this.ParentForm).GetFontFromResource(12.0f, false);

                btnClose.Font = ((frmAnimation)this.ParentForm).GetFontFromResource(12.0f, true);
                btnClose.Text = Resources.strClose;

                lblInstalling.Text = string.Format(Resources.strUpdating, strVersion);

                if (bSwUpdate)
                {
                    pctGarlanix.Hide();
                }
            }
            else
            {
                lblInstalling.Font = ((frmAnimation)this.ParentForm).GetFontFromResource(28.0f, true);
                lblCounter.Font = ((frmAnimation)this.ParentForm).GetFontFromResource(60.0f, true);
                lblPercent.Font = ((frmAnimation)this.ParentForm).GetFontFromResource(16.0f, true);
                lblMessage.Font = ((frmAnimation)this.ParentForm).GetFontFromResource(12.0f, false);

                lblInstalling.Text = Resources.strInstalling;

                lblCounter.BringToFront();
            }

            lblMessage.Text = Resources.strMsg;

            lblPercent.Left = this.Width / 2 + lblPercent.Width + 24;
            lblCounter.Left = lblPercent.Left - (lblCounter.Width - 6);

            // This is used only to centre the block vertically. For example, heights of 40 + 80 +
            // 20 with two 30 px gaps give 200; in a 600 px control the top is 200.
            int totalHeight = lblInstalling.Height + extraDistance + lblCounter.Height + extraDistance + lblMessage.Height;

            lblInstalling.Top = (this.Height - totalHeight) / 2;
            lblCounter.Top = lblInstalling.Top + lblInstalling.Height + 16 + extraNudge;
            lblMessage.Top = lblCounter.Top + lblCounter.Height + extraNudge - 4;
            lblPercent.Top = lblCounter.Top - 6;
            lblPercent.BringToFront();
        }


        /// <summary>
        /// This does not wait for Setup.exe to exit. Completion is learned only through the global
        /// event; when this returns false, StartProgress ends the splash.
        /// </summary>
        public Boolean StartInstallation(string strVersion, string strTempPath)
        {
            Boolean bLaunched = false;
            string cmdArguments = String.Empty;

            if (!String.IsNullOrEmpty(strTempPath))
            {
                // A null or empty path, or a missing Setup.exe, returns false without launching
                // anything.
                string tempLocation = Path.Combine(strTempPath, frmAnimation.InstallerExe);
                if (File.Exists(tempLocation))
                {

                    Process processToStart = new Process();
                    processToStart.StartInfo.FileName = tempLocation;
                    processToStart.StartInfo.Arguments = cmdArguments;
                    try
                    {
                        string logmsg = "start main install at " + processToStart.StartInfo.FileName; 
                        LogEvent(logmsg);
                        Trace.TraceInformation("[IPC] Starting " + processToStart.StartInfo.FileName);
                       bLaunched =  processToStart.Start();
                    }
                    catch (Exception ex)
                    {
                        LogEvent("start main install failed: " + ex.Message);
                        bLaunched = false;
                    }
                    processToStart.Dispose();
                }
            }
            return bLaunched;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            LogEvent("btnClose_Click: exiting");
            Application.Exit();
        }

        private Boolean IsOnBoardingStarted()
        {
            IntPtr mwHandle = IntPtr.Zero;
            Process[] processCollection = Process.GetProcesses();
            foreach (Process p in processCollection)
            {
                // This is a case-insensitive substring match on the onboarding's process name. Only
                // the first matching process is checked, and it counts as started only once it has
                // a main window.
                if (p.ProcessName.ToLower().Contains(Path.GetFileNameWithoutExtension(CyriLiaExe).ToLower()))
                {
                    mwHandle = p.MainWindowHandle;
                    break;
                }
            }

            return mwHandle != IntPtr.Zero;
        }
        /// <summary>
        /// Launch Main UI if it's running
        /// </summary>
        public void StartAppAfterManualUpdate()
        {
            // This is called for both update kinds. If RunNe.exe is missing, the failure is only
            // logged.
            string strBasePath;
            string strPath;
            if (m_bCalvara)
            {
                strBasePath = "C:\\Program Files\\Calvara\\CalreTix";
                strPath = "C:\\Program Files\\Calvara\\CalreTix\\RunNe.exe";
            }
            else
            {
                strBasePath = "C:\\Program Files\\Calbelia\\CalreTix";
                strPath = "C:\\Program Files\\Calbelia\\CalreTix\\RunNe.exe";
            }

            String appExe = Path.Combine(strBasePath, frmAnimation.BrokerExe);

            // wants UI to show
            string showMenuArg = appExe + " @/showmenu";

            // path to UI
            string logmsg = "StartAppAfterManualUpdate: path to UI = " + strPath;
            LogEvent(logmsg);

            if (File.Exists(strPath))
            {

                Process processToStart = new Process();
                processToStart.StartInfo.FileName = strPath;
                processToStart.StartInfo.Arguments = showMenuArg;
                logmsg = "StartAppAfterManualUpdate: launch UI";
                LogEvent(logmsg);
                try
                {
                    string logmsg2 = "start app for manual upgrade case at " + processToStart.StartInfo.FileName;
                    LogEvent(logmsg2);
                    Trace.TraceInformation("[IPC] Starting " + processToStart.StartInfo.FileName);
                    processToStart.Start();
                }
                catch (Exception ex)
                {
                    LogEvent("start app for manual upgrade failed: " + ex.Message);
                }
                processToStart.Dispose();
            }
            else
            {
                logmsg = "could not find UI path";
                LogEvent(logmsg);
            }
        }
    }
}
