using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Linq;

/// <summary>
/// 
/// ## How to use GarlanixTrace ##
/// 
/// ### Basic:
/// Replace instances of Trace.WriteLine() with
/// TraceInformation, TraceWarning, and TraceError
/// 
/// ### Advanced:
/// use these methods to swith the logger off or on:
/// 
/// GarlanixTrace.SwitchOff() 
/// GarlanixTrace.SwitchOn()
/// 
/// This is useful when writting to Trace in a non time-critical 
/// loop so that we don't have to compile two different versions.
/// </summary>
namespace FenriMex
{
    public class GarlanixTraceException : Exception
    {
        public GarlanixTraceException(String Message) : base(Message) { }
    }

    /// <summary>
    /// Output thresholds: errors print above 1, warnings above 2, and information only at exactly
    /// 4. So 2 gives errors, 3 gives errors and warnings, and 4 gives everything. 0 or 1 gives
    /// nothing, and 5 or more gives errors and warnings without information.
    /// </summary>
    public static class GarlanixTrace
    {
        // log level and ON/OFF
        private const string LOG_REG_PATH = @"HKEY_CURRENT_USER\Software\Calbelia\Log\";

        /// <summary>
        /// If this is zero, then logging is turned off.
        /// </summary>
        private const string LOG_ENABLED_REG_KEY = "ReleaseLogEnable";

        /// <summary>
        /// Which Log Level should we log up to for the Analytics.exe app.
        /// </summary>
        private const string LOG_LEVEL_ANALYTICS_REG_KEY = "AnalyticsLevel";

        /// <summary>
        /// Which Log Level should we log up to for the UI.exe app.
        /// </summary>
        private const string LOG_LEVEL_UI_REG_KEY = "UILevel";

        private static LogLevel AnalyticsLogUpToLevel;
        private static LogLevel UILogUpToLevel;
        private static GarlanixApplication CurrentApplication;

        /// <summary>
        /// If we're telling the MSTest to ignore certain cases where it's illegal to turn logging off, we will store the log level so we can revert it later.
        /// </summary>
        private static LogLevel PreviousLogLevel;

        private static Boolean LoggingEnabled;

        /// <summary>
        /// Registry.GetValue returns null when the key is absent and the default 0 when only the
        /// value is absent. Convert turns both into false or 0. A stored value Convert can't parse
        /// throws and ends up in the catch.
        /// </summary>
        static GarlanixTrace()
        {
            try
            {
                LoggingEnabled = Convert.ToBoolean(Registry.GetValue(LOG_REG_PATH, LOG_ENABLED_REG_KEY, 0));

                // When disabled, both levels are forced to None and the level keys are not read.
                if (LoggingEnabled == false)
                {
                    UILogUpToLevel = LogLevel.None;
                    AnalyticsLogUpToLevel = LogLevel.None;
                    Trace.TraceError(string.Format("[Logging] Failure to read, or value is 0 for the logging enabled from the Registry at: {0}. All logging will be turned off for this session.", LOG_REG_PATH + LOG_ENABLED_REG_KEY));
                    return;
                }

                AnalyticsLogUpToLevel = (LogLevel)Convert.ToInt32(Registry.GetValue(LOG_REG_PATH, LOG_LEVEL_ANALYTICS_REG_KEY, 0));

                if (AnalyticsLogUpToLevel == LogLevel.EmptyOrError)
                {
                    Trace.TraceError(string.Format("[Logging] Failure to read, or value is 0 the Log Level from the Registry at: {0}. All logging will be turned off for this session.", LOG_REG_PATH + LOG_LEVEL_ANALYTICS_REG_KEY));
                }

                UILogUpToLevel = (LogLevel)Convert.ToInt32(Registry.GetValue(LOG_REG_PATH, LOG_LEVEL_UI_REG_KEY, 0));

                if (UILogUpToLevel == LogLevel.EmptyOrError)
                {
                    TraceError(string.Format("[Logging] Failure to read, or value is 0 for the Log Level from the Registry at: {0}. All logging will be turned off for this session.", LOG_REG_PATH + LOG_LEVEL_UI_REG_KEY));
                }
            }
            catch (Exception e)
            {
                // Levels read before the failure keep their values.
                LoggingEnabled = false;
                Trace.TraceError(string.Format("[Logging] Exeption caught when trying to read the Log Level from the Registry at: {0}. All logging will be turned off for this session. Error message: {1}", LOG_REG_PATH, e.Message));
            }
        }

        /// <summary>
        /// Every process that uses GarlanixTrace must run this function first thing.
        /// </summary>
        /// <param name="App"></param>
        public static void SetCurrentLoggingApplication(GarlanixApplication App)
        {
            // Until this is set to one of the two known applications, CurrentLevel returns 0 and
            // every GarlanixTrace call is silent.
            CurrentApplication = App;
        }

        static int CurrentLevel()
        {
            if (CurrentApplication == GarlanixApplication.CalbeliaAnalytics)
                return (int)AnalyticsLogUpToLevel;
            else if (CurrentApplication == GarlanixApplication.CalbeliaOptionsUI)
                return (int)UILogUpToLevel;

            // Any application other than the two known ones maps to 0.
            return 0;
        }

        /// <summary>
        /// Produces a Trace message that represents an error in our software.
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public static void TraceError(string format, params object[] args)
        {
            if (CurrentLevel() > (int)LogLevel.None)
                Trace.TraceError(format, args);
        }


        /// <summary>
        ///  Produces a Trace message that represents a warning in our software.
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public static void TraceWarning(string format, params object[] args)
        {
            if (CurrentLevel() > (int)LogLevel.Errors)
                Trace.TraceWarning(format, args);
        }

        /// <summary>
        /// Produces a Trace message that represents an important message.
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public static void TraceInformation(string format, params object[] args)
        {
            if (CurrentLevel() == (int)LogLevel.Information)
                Trace.TraceInformation(format, args);
        }

        #region indenting

        /// <summary>
        /// A null argument leaves that Trace setting alone. With both null, the size is set to 0
        /// and the level is kept.
        /// </summary>
        private static void Indent(int? IndentLevel = null, int? IndentSize = 0)
        {
            if (IndentLevel == null && IndentSize == null)
            {
                Indent(null, 0);
                return;
            }

            if (IndentLevel != null)
                Trace.IndentLevel = (int)IndentLevel;
            if (IndentSize != null)
                Trace.IndentSize = (int)IndentSize;
        }
     
        private static void Unindent()
        {
            Trace.Unindent();
        }
#endregion

        /// <summary>
        /// Switches off trace output, if you need to do it temporarily
        /// </summary>
        public static void SwitchOff()
        {
            // There is only one saved level, so calls don't nest: a second SwitchOff saves the
            // already lowered level, and SwitchOn then restores that. Only the current
            // application's level is affected.
            if (CurrentApplication == GarlanixApplication.CalbeliaAnalytics)
            {
                PreviousLogLevel = AnalyticsLogUpToLevel;
                AnalyticsLogUpToLevel = LogLevel.EmptyOrError;
            }
            else if (CurrentApplication == GarlanixApplication.CalbeliaOptionsUI)
            {
                PreviousLogLevel = UILogUpToLevel;
                UILogUpToLevel = LogLevel.EmptyOrError;
            }

        }

        /// <summary>
        /// switches on trace output, if you need to do it temporarily
        /// </summary>
        public static void SwitchOn()
        {
            // A SwitchOn with no SwitchOff since the previous one restores EmptyOrError. Before
            // any SwitchOff, it restores the enum's zero value.
            if (CurrentApplication == GarlanixApplication.CalbeliaAnalytics)
            {
                AnalyticsLogUpToLevel = PreviousLogLevel;
            }
            else if (CurrentApplication == GarlanixApplication.CalbeliaOptionsUI)
            {
                UILogUpToLevel = PreviousLogLevel;
            }

            PreviousLogLevel = LogLevel.EmptyOrError;
        }
    }
}
