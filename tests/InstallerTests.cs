/*
 * Runs the installer splash through the same steps as its entry point, against a fresh temporary
 * setup folder per test that holds the Setup program's assembly copied as Setup.exe and a config
 * naming the brand. A named manual-reset event stands for the install-done signal the splash waits
 * on before its progress passes 91. Tests reach private controls by reflection, click through
 * OnClick, and pump the message loop until a condition holds or a timeout passes. The constructor
 * resets the event and points Mono's registry into the folder; Dispose signals the event and
 * deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Calbelia.CalreTix.InstallerApp;
using Xunit;

namespace CalreTix.Tests
{
    /// <summary>
    /// The installer splash's flows I1-I5, through the real form as Program.Main builds it, with
    /// the stand-in Setup.exe in the setup folder. Needs a display (xvfb-run).
    /// </summary>
    public class InstallerTests : IDisposable
    {
        /// <summary>
        /// The Global\ prefix puts the event in the machine-wide namespace, so every process that
        /// opens this name shares one signal.
        /// </summary>
        private const string InstallDoneEvent = @"Global\LPresenterInstallDoneGlobal-{8644BAC0-C5C3-4a6f-B1E3-C30D7DC8ABD1}";
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder name.
        /// </summary>
        private readonly string _setupFolder = Path.Combine(Path.GetTempPath(), "calretix-setup-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The initial false state applies only when the event is newly created; an existing one
        /// keeps its state, which is why the constructor resets it.
        /// </summary>
        private readonly EventWaitHandle _installDone = new EventWaitHandle(false, EventResetMode.ManualReset, InstallDoneEvent);
        private frmAnimation _form;

        static InstallerTests()
        {
            // Debian's libgdiplus (Pango build) can't measure a font from a PrivateFontCollection:
            // painting a button in the splash's font throws, and Mono then hides that button. The
            // flows don't depend on it, so the tests let those paint errors pass and click the
            // buttons as a mouse click does, through OnClick.
            Application.ThreadException += (sender, e) => { };
        }

        public InstallerTests()
        {
            Directory.CreateDirectory(_setupFolder);
            // The stand-in Setup.exe keeps its install state in Mono's HKLM files: a fresh place
            // per test is a machine with nothing installed.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(_setupFolder, "registry"));
            // The splash looks for Setup.exe in the setup folder, so the assembly is copied under
            // that name.
            File.Copy(typeof(Setup.Program).Assembly.Location, Path.Combine(_setupFolder, "Setup.exe"));
            // The previous test's Dispose leaves the event set, and the named event outlives that
            // test's instance.
            _installDone.Reset();
        }

        public void Dispose()
        {
            _form?.Dispose();
            // Left signalled here; the next test's constructor resets it.
            _installDone.Set();
            // Recursive delete also removes the config and the per-test registry folder.
            Directory.Delete(_setupFolder, true);
        }

        /// <summary>
        /// Writes the brand into Setup.exe.config; with installed true, runs Setup.exe once to
        /// completion so its state lands in this test's registry and later checks see an update.
        /// </summary>
        private void UsePackage(string brand, bool installed)
        {
            File.WriteAllText(Path.Combine(_setupFolder, "Setup.exe.config"),
                $"<configuration><appSettings><add key=\"Brand\" value=\"{brand}\" /></appSettings></configuration>");
            if (installed)
            {
                using (Process setup = Process.Start(Path.Combine(_setupFolder, "Setup.exe")))
                    setup.WaitForExit();
            }
        }

        /// <summary>
        /// Program.Main's steps: localization, the check through Setup.exe, then the form.
        /// </summary>
        private bool Start(string version = "2.5.0", bool downloadUpdate = false)
        {
            // _form is assigned before the check, so Dispose still disposes a form the check
            // rejected.
            _form = new frmAnimation();
            _form.ConfigureLocalization();
            if (!_form.ShouldProceedWithInstall(version, _setupFolder, downloadUpdate))
                return false;
            _form.Show();
            return true;
        }

        /// <summary>
        /// GetField returns null for an unknown name, so a wrong name fails with
        /// NullReferenceException and a wrong T with InvalidCastException.
        /// </summary>
        private T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        private AnimationControl Animation => Field<AnimationControl>(_form, "ctrlAnimation");

        /// <summary>
        /// Calling the protected OnClick raises Click without painting or hit-testing, so it works
        /// on a button Mono has hidden.
        /// </summary>
        private static void Click(Control control) =>
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });

        /// <summary>
        /// Application.DoEvents runs the form's timers and handlers on this thread, about every 10
        /// ms; with a condition that is always false it is a fixed wait.
        /// </summary>
        private static bool PumpUntil(Func<bool> condition, int timeoutMs)
        {
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.ElapsedMilliseconds < timeoutMs)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // The condition is checked once more, so a change on the last pass still counts.
            return condition();
        }

        [Fact]
        public void I1_FreshInstallShowsTheWelcomeAndRunsToTheEndAfterSetupIsDone()
        {
            UsePackage("Calbelia", installed: false);
            Assert.True(Start());
            // Gives the splash 300 ms of message pumping to show its welcome panel before it is
            // read.
            PumpUntil(() => false, 300);

            Assert.True(Field<Panel>(_form, "pnlEula").Visible);
            Assert.Equal("WELCOME TO CALBELIA PRESENTATION SOFTWARE!", Field<Label>(_form, "lblWelcomeTitle").Text);
            var eula = Field<LinkLabel>(_form, "llblEulaMessage");
            Assert.Equal("Calbelia Presentation End User License Agreement", eula.Text.Substring(eula.LinkArea.Start, eula.LinkArea.Length));
            Assert.Equal("Install", Field<Label>(_form, "lblInstall").Text);
            Assert.Equal("Cancel", Field<Label>(_form, "lblCancel").Text);

            Click(Field<Button>(_form, "btnInstall"));
            var counter = Field<Label>(Animation, "lblCounter");
            Assert.True(Animation.Visible);
            Assert.Equal("Installing Calbelia Presentation Software...", Field<Label>(Animation, "lblInstalling").Text);
            // Without the install-done signal the progress holds at 91.
            Assert.True(PumpUntil(() => counter.Text == "91", 20000));
            // One more second of pumping confirms the counter stays at 91 rather than just passing
            // through it.
            PumpUntil(() => false, 1000);
            Assert.Equal("91", counter.Text);

            // Signalling install done lets the progress run from 91 to 100.
            _installDone.Set();
            Assert.True(PumpUntil(() => counter.Text == "100", 5000));
            Assert.True(PumpUntil(() => !_form.Visible, 15000), "the splash closes after starting the onboarding");
        }

        [Fact]
        public void I2_UpdateSkipsTheWelcomeAndShowsTheVersion()
        {
            UsePackage("Calbelia", installed: true);
            // Signalled before Start, so the update never holds at 91.
            _installDone.Set();
            Assert.True(Start("3.1.0"));
            var installing = Field<Label>(Animation, "lblInstalling");

            Assert.True(PumpUntil(() => installing.Text == "Updating to version 3.1.0...", 2000));
            Assert.False(Field<Panel>(_form, "pnlEula").Visible);
            Assert.True(PumpUntil(() => installing.Text == "Updated to version 3.1.0", 40000));
            Assert.True(PumpUntil(() => !_form.Visible, 5000), "the update splash exits");
        }

        [Fact]
        public void I3_DownloadUpdateEndsWithTheCloseButton()
        {
            UsePackage("Calbelia", installed: true);
            _installDone.Set();
            Assert.True(Start("3.1.0", downloadUpdate: true));
            // The download-update window is 300 by 240 and sits 320 pixels from the right of the
            // working area: with a 1920-wide area, Left is 1600 and the right edge is 1900.
            Assert.Equal(300, _form.Width);
            Assert.Equal(240, _form.Height);
            Assert.Equal(Screen.PrimaryScreen.WorkingArea.Width - 320, _form.Left);

            var check = Field<PictureBox>(Animation, "pctCheck");
            var close = Field<Button>(Animation, "btnClose");
            Assert.True(PumpUntil(() => check.Visible, 60000), "the circle shrinks to the check image");
            Assert.Equal("Close", close.Text);
            // The Close button sits flush with the bottom of the animation control.
            Assert.Equal(Animation.Height - close.Height, close.Top);

            Click(close);
            Assert.True(PumpUntil(() => !_form.Visible, 2000));
        }

        [Fact]
        public void I4_CalvaraPackageIsRebranded()
        {
            UsePackage("Calvara", installed: false);
            Assert.True(Start());
            PumpUntil(() => false, 300);

            Assert.Equal("Calvara Presentation Software", _form.Text);
            Assert.Equal("WELCOME TO CALVARA PRESENTATION SOFTWARE!", Field<Label>(_form, "lblWelcomeTitle").Text);
            Assert.True(Field<bool>(_form, "m_bCalvara"));
        }

        [Fact]
        public void I5_TooFewArgumentsAFailedCheckOrSetupStopAndCancelExits()
        {
            // Only the version is passed, and the process must end by itself within 20 seconds
            // with exit code 0.
            using (Process installer = Process.Start(typeof(frmAnimation).Assembly.Location, "2.5.0"))
            {
                Assert.True(installer.WaitForExit(20000), "with one argument the installer ends without a window");
                Assert.Equal(0, installer.ExitCode);
            }

            // A Setup.exe that is plain text makes the check fail, so Start returns false.
            File.WriteAllText(Path.Combine(_setupFolder, "Setup.exe"), "not a program");
            Assert.False(Start());

            // With no Setup.exe at all the check still lets the splash open.
            File.Delete(Path.Combine(_setupFolder, "Setup.exe"));
            Assert.True(Start());
            PumpUntil(() => false, 300);
            Click(Field<Button>(_form, "btnCancel"));
            Assert.True(PumpUntil(() => !_form.Visible, 2000), "Cancel closes the splash");

            File.Copy(typeof(Setup.Program).Assembly.Location, Path.Combine(_setupFolder, "Setup.exe"));
            Assert.True(Start());
            PumpUntil(() => false, 300);
            // Broken after the form is shown, so only the Install click meets a Setup.exe that
            // can't be started.
            File.WriteAllText(Path.Combine(_setupFolder, "Setup.exe"), "not a program");
            Click(Field<Button>(_form, "btnInstall"));
            Assert.True(PumpUntil(() => !_form.Visible, 10000), "a setup that can't be started ends the splash");
        }
    }
}
