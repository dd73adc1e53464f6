/*
 * A WPF application class that lets only one instance run under a named mutex, then sets the
 * thread culture and the default UI language, and may start a separate analytics process. The
 * static constructor hooks unhandled-exception logging before any instance code runs. OnStartup
 * first checks the mutex, then sets the startup window, calls the base, and reads "lc:" arguments.
 * It then passes the chosen culture to ConfigureLocalization. Last, it starts the analytics
 * process only if none is running and the registry opt-in allows it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using Calbelia;
using FenleRix.Util;
using System.Threading;
using System.Reflection;
using AnalyticsCSharpSDK;
using System.Globalization;


namespace CyriLia
{
    public partial class App : Application
    {
        const string MUTEX_NAME = "DravaDex";
        /// <summary>
        /// Kept in a field so the mutex reference lives as long as the App instance rather than
        /// only during OnStartup.
        /// </summary>
        private Mutex _appMutex;
        /// <summary>
        /// Set by the Mutex constructor: true when this process created the named mutex, false when
        /// the name already existed.
        /// </summary>
        private bool _hasMutex;

        /// <summary>
        /// Holds the command-line culture if one was applied; otherwise it holds the thread's
        /// culture name, read before any settings override is applied.
        /// </summary>
        public static string SystemCulture;

        /// <summary>
        /// Runs before any instance member, so exceptions thrown during startup are already logged.
        /// </summary>
        static App()
        {
            Logger.Instance.LogInfo(String.Format("constructor entered: CurrentDomain_UnhandledException;"));
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Logger.Instance.LogException(e.ExceptionObject as Exception);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            string[] args = e.Args;

            // The createdNew out value tells whether another process already owns this name.
            _appMutex = new Mutex(true, MUTEX_NAME, out _hasMutex);
            if (!_hasMutex)
            {
                Logger.Instance.LogInfo(String.Format("Mutex '{0}' already exists - exiting", MUTEX_NAME));
                // Returning before StartupUri is set means a second instance never opens a main
                // window.
                this.Shutdown();
                return;
            }

            this.StartupUri = new Uri("MainWindow.xaml", UriKind.Relative);

            Logger.Instance.LogInfo("OnStartup entered: before base.OnStartup(e);");
            
            base.OnStartup(e);
            Logger.Instance.LogInfo("Startup (v " + Assembly.GetExecutingAssembly().GetName().Version + ") ==========================");

            // An empty value means no override, and InitializeCultures then falls back to settings
            // or the current thread culture.
            String culture = "";
            foreach (string arg in args)
            {
                if (arg.StartsWith("lc:", StringComparison.InvariantCultureIgnoreCase))
                {
                    // For "lc:fr-FR", p[1] is "fr-FR", and text after a second colon is dropped.
                    // Every matching argument is applied, and the last one decides the culture
                    // passed on. A culture that does not exist is logged and skipped.
                    string[] p = arg.Split(':');
                    if (p.Length > 1)
                    {
                        try
                        {
                            // culture is assigned only after SetCulture returns, so a rejected
                            // name never reaches ConfigureLocalization.
                            CultureHelper.Instance.SetCulture(p[1]);
                            culture = p[1];
                            Logger.Instance.LogInfo(String.Format("Command-line culture over-ride set to {0}", p[1]));
                        }
                        catch (CultureNotFoundException)
                        {
                            Logger.Instance.LogError(String.Format("Command-line culture over-ride {0} does not exist", p[1]));
                        }
                    }
                }
            }

            // Runs after base.OnStartup, so the Startup event handlers see the culture as it was
            // before any override.
            ConfigureLocalization(culture);

            //Try to (re)start the Analytics process, if the process was launched before then we ignore this opperation
            try
            {
                string basePath = Calbelia.SpecialFolder.GetFolderPath(Calbelia.SpecialFolder.SpecialFolderId.CurrentAppLocation);
                //Check if the process is already running first
                if (!GarvoNorInteraction.IsProcessRunning(null) && GetCollectAnonymousData())
                {
                    // The executable is resolved from the application's own folder. A false result
                    // is only logged and does not stop startup.
                    if (!GarvoNorInteraction.StartProcess(false, basePath.ToString(), "CalreTixAP.exe"))
                    {
                        Logger.Instance.LogError(String.Format("Startup ======== Error launching analytics process, Launcher reported false ========================== "));
                    }

                }
            }
            catch (Exception exc)
            {
                // Any failure while launching analytics is caught here so the application still
                // starts.
                Logger.Instance.LogError(String.Format("Startup ======== Error launching analytics process ========================== Message: {0}", exc.ToString()));
            }
        }

        /// <summary>
        /// Returns true when the key is missing or the value is absent, since the default of 2 maps
        /// to true. Otherwise the stored number goes through Convert.ToBoolean: 0 gives false and 1
        /// gives true. A non-integer value makes the cast throw, which is caught and yields false.
        /// </summary>
        public static Boolean GetCollectAnonymousData()
        {
            Boolean value = false;
            try
            {
                using (Microsoft.Win32.RegistryKey hkcu = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Default))
                {
                    using (Microsoft.Win32.RegistryKey key = hkcu.OpenSubKey(@"SOFTWARE\Calbelia\CalbeliaPresenter", /* writable */ true))
                    {
                        if (key == null)
                        {
                            return true;
                        }
                        Object analyticsValue = key.GetValue("CollectAnonymousData", 2);
                        if ((Int32)analyticsValue == 2)
                        {
                            value = true;
                        }
                        else
                        {
                            value = Convert.ToBoolean(analyticsValue);
                        }
                    }
                }
            }
            catch (Exception ex1)
            {
                Logger.Instance.LogError(string.Format("[Analytics] Failed to retrieve the user collect anonymous data from the registry. Returning false. Error: {0}", ex1.Message));
                Logger.Instance.LogException(ex1);
            }

            return value;
        }

        /// <summary>
        /// Logs the exit marker before the base class raises the Exit event.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            Logger.Instance.LogInfo("Exit =========================================");
            base.OnExit(e);
        }

        /// <summary>
        /// The language override must follow InitializeCultures, because it reads
        /// CultureInfo.CurrentCulture. OverrideMetadata throws if it is called twice for the same
        /// type, so this method must run once per process.
        /// </summary>
        private void ConfigureLocalization(String culture)
        {
            Logger.Instance.LogInfo("ConfigureLocalization entered");

            // initialize i18n
            InitializeCultures(culture);

            // Setting default xml language for apps UI Language
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
        }

        /// <summary>
        /// An explicit culture sets both the culture and the UI culture. Without one, the app
        /// settings or the current thread culture decide.
        /// </summary>
        private void InitializeCultures(String culture)
        {
            Logger.Instance.LogDebug("Thread.CurrentThread.CurrentCulture " + Thread.CurrentThread.CurrentCulture);
            if (string.IsNullOrWhiteSpace(culture))
            {
                SystemCulture = CultureInfo.CurrentCulture.Name;
                // If either setting is empty, the matching Update method returns false and leaves
                // that thread culture unchanged.
                if (CyriLia.Properties.Settings.Default.UseAppCultureInfo)
                {
                    UpdateCurrentCulture(CyriLia.Properties.Settings.Default.AppCulture);
                    UpdateCurrentUiCulture(CyriLia.Properties.Settings.Default.AppUICulture);
                }
                else
                {
                    // Both the culture and the UI culture are set from CurrentCulture, so the UI
                    // language follows the formatting culture.
                    UpdateCurrentCulture(Thread.CurrentThread.CurrentCulture.ToString());
                    UpdateCurrentUiCulture(Thread.CurrentThread.CurrentCulture.ToString());
                }
            }
            else
            {
                SystemCulture = culture;
                UpdateCurrentCulture(culture);
                UpdateCurrentUiCulture(culture);
            }
        }

        /// <summary>
        /// Returns false and changes nothing for null or empty input. An unknown name makes the
        /// CultureInfo constructor throw CultureNotFoundException, which is not caught here.
        /// </summary>
        private Boolean UpdateCurrentCulture(String culture)
        {
            if (string.IsNullOrEmpty(culture))
            {
                return false;
            }
            //Alternative BCP 47 tag "hr-BA" vs native culture string "hr-Latn-BA"
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            Logger.Instance.LogDebug("UpdateCurrentCulture - Thread.CurrentThread.CurrentCulture " + Thread.CurrentThread.CurrentCulture);
            return true;
        }

        /// <summary>
        /// Same rules as UpdateCurrentCulture, applied to CurrentUICulture, which resource lookup
        /// uses.
        /// </summary>
        private Boolean UpdateCurrentUiCulture(String culture)
        {
            if (string.IsNullOrEmpty(culture))
            {
                return false;
            }
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            Logger.Instance.LogDebug("UpdateCurrentUiCulture - Thread.CurrentThread.CurrentUICulture " + Thread.CurrentThread.CurrentUICulture);
            return true;
        }
    }
}
