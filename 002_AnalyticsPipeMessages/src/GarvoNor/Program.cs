/*
 * Entry point of the analytics process. Main loads the opt-in flag and makes sure only one
 * instance runs. It then starts the pipe server on a per-session pipe name and blocks until a
 * machine-wide shutdown event is signaled. That event is watched twice: by a thread-pool callback
 * that calls Environment.Exit, and by Main's own wait. Either one ends the process, because the
 * pipe threads are background threads. Any exception during startup is traced and sets exit code
 * 1.
 */
using System;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using AnalyticsPipeMessages;
using FenriMex;
using GarvoNor;

namespace GarvoNor
{
    public class Program
    {
        /// <summary>
        /// Read by SendEventToDeskMetrics on the dispatcher thread. Written by Main at startup and
        /// by RegistryHelper.SetCollectAnonymousData.
        /// </summary>
        public static bool UserOptIn { get; set; }

        // Singleton mutex - change this to a guid to have a singleton
        static string _mutexGuid = "GarvoNor{2927DF1E-2975-4124-95C9-14C11F0B8101}";
        /// <summary>
        /// Includes the session ID, so each logon session gets its own pipe name.
        /// </summary>
        static string _IPCGuid = "GarvoNor{071901A1-626B-4AA8-9DEF-9CEC1907CA5A-" + Process.GetCurrentProcess().SessionId + "}";
        /// <summary>
        /// The Global\ prefix puts the event in the machine-wide namespace, so processes in any
        /// session open the same event.
        /// </summary>
        static string _globalShutdownEventGuid = @"Global\LPresenterManagerGlobal-{823931F7-452F-4644-8F71-5E1234403424}";

        static WaitHandle RegisterGlobalShutdownEvent()
        {
            FenriMex.GarlanixTrace.TraceInformation("[Analytics] RegisterGlobalShutdownEvent() - Global Shutdown event key: {0}", _globalShutdownEventGuid);

            EventWaitHandleSecurity eventWaitHandleSecurity = new EventWaitHandleSecurity();
            FenriMex.GarlanixTrace.TraceInformation("[Analytics] RegisterGlobalShutdownEvent() - Obtained EventWaitHandleSecurity: {0}", eventWaitHandleSecurity.ToString());

            SecurityIdentifier everyoneIdentifier = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            // Grants Everyone full control, so processes running as other users can open and
            // signal the event.
            eventWaitHandleSecurity.AddAccessRule(new EventWaitHandleAccessRule(everyoneIdentifier, EventWaitHandleRights.FullControl, AccessControlType.Allow));
            FenriMex.GarlanixTrace.TraceInformation("[Analytics] RegisterGlobalShutdownEvent() - Added EventWaitHandleAccessRule for Everyone");

            bool createdNew;
            // The event is manual-reset, so once signaled it stays signaled and every waiter is
            // released. When createdNew is false, another process already created the event and it
            // is opened as it exists.
            WaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, _globalShutdownEventGuid, out createdNew, eventWaitHandleSecurity);
            FenriMex.GarlanixTrace.TraceInformation("[Analytics] RegisterGlobalShutdownEvent() - EventWaitHandle result (createdNew={0}): {1}", createdNew, waitHandle.ToString());

            // Waits with no timeout and runs once; the callback ends the whole process.
            ThreadPool.RegisterWaitForSingleObject(waitHandle, new WaitOrTimerCallback(RegisterGlobalShutdownEvent_Callback), null, Timeout.Infinite, true);
            FenriMex.GarlanixTrace.TraceInformation("[Analytics] RegisterGlobalShutdownEvent() - Registered threadpool wait handle callback (done)");

            return waitHandle;
        }

        static void RegisterGlobalShutdownEvent_Callback(object state, bool timedOut)
        {
            // Exits with code 0 whatever timedOut says; with an infinite timeout, timedOut is
            // false.
            Environment.Exit(0);
        }

        /// <summary>
        /// Entry point
        /// </summary>
        /// <param name="args"></param>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                // Read first, so the flag is set before the pipe server can process any message.
                UserOptIn = RegistryHelper.GetCollectAnonymousData();

                FenriMex.GarlanixTrace.SetCurrentLoggingApplication(GarlanixApplication.CalbeliaAnalytics);
                FenriMex.GarlanixTrace.TraceInformation("[Analytics] Pipe created");

                WaitHandle globalShutdownWaitHandle = null;
                Mutex analyticsSingleInstance = null;

                // With the placeholder string, no mutex is created and the throw below ends
                // startup.
                if (_mutexGuid != "<INSERT MUTEX GUID HERE>")
                {
                    analyticsSingleInstance = new Mutex(false, _mutexGuid);
                }

                // If mutex exists already, shutdown
                if (analyticsSingleInstance != null)
                {
                    // A zero timeout tests ownership without blocking. If another process in this
                    // session holds the unprefixed mutex name, this instance logs and returns.
                    if (!analyticsSingleInstance.WaitOne(TimeSpan.Zero, true))
                    {
                        FenriMex.GarlanixTrace.TraceError("[Error] [Analytics] Analytics is single instance, exiting.");
                        return;
                    }
                }
                else
                {
                    throw new Exception("Please make sure to set all of your GUIDs at the top of Program.cs");
                }

                // Create all named pipes
                NamedPipeAppToAnalyticsService.CreatePipeServer(_IPCGuid);

                FenriMex.GarlanixTrace.TraceInformation("[Analytics] Pipe created");

                bool shouldRun = false;

                // Wait for a global shutdown
                if (_globalShutdownEventGuid != "<INSERT GLOBAL SHUTDOWN GUID HERE>")
                {
                    globalShutdownWaitHandle = RegisterGlobalShutdownEvent();

                    while (shouldRun == false)
                    {
                        // WaitOne with no timeout returns true only once the event is signaled, so
                        // the loop ends after one wait unless the callback's Exit ends the process
                        // first.
                        shouldRun = globalShutdownWaitHandle.WaitOne();
                    }
                }
                else
                {
                    while (true)
                    {
                        // This branch runs when there is no shutdown event. It idles forever, so
                        // the process ends only through Environment.Exit or by being killed.
                        Thread.Sleep(1);
                    }
                }
            }
            catch (Exception exc)
            {
                FenriMex.GarlanixTrace.TraceError("[Analytics] Error in general process for analytics. Shutting down program. Error: {0}", exc.ToString());
                // The exit code is set instead of calling Exit, so the process ends with code 1
                // when Main returns.
                Environment.ExitCode = 1;
            }
        }
    }
}
