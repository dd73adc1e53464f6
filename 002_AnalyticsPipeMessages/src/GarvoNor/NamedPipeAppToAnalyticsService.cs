/*
 * Receives analytics messages from the app over a named pipe and turns them into DeskMetrics
 * events. CreatePipeServer starts two background threads. PipeServer reads whole pipe messages as
 * text, queues them and signals an AutoResetEvent. MessageDispatcher wakes on that event, drains
 * the queue and hands each string to ProcessMessage. ProcessMessage parses the JSON and switches
 * on its "id", either updating a processor's state or passing a result to SendEventToDeskMetrics.
 * That method honors Program.UserOptIn and may also append the event to a local file.
 */
using FenriMex;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using AnalyticsPipeMessages;
using System.Collections;

namespace GarvoNor
{
    public static class NamedPipeAppToAnalyticsService
    {
        public static string version = "";

        // Constants
        private static readonly Int32 _bufferSize = 256;
        // Pipe Server Thread
        private static NamedPipeServerStream _pipeServer = null;
        /// <summary>
        /// These handles are kept so StopPipeServer can abort and join the same threads that
        /// CreatePipeServer started.
        /// </summary>
        private static Thread _pipeServerThread = null;
        private static Thread _messageDispatcherThread = null;
        /// <summary>
        /// The event is auto-reset, so several Set calls before the dispatcher wakes collapse into
        /// one wake-up. For that reason the dispatcher drains the whole queue on each wake-up.
        /// </summary>
        private static AutoResetEvent _serverMessageAvailableEvent = new AutoResetEvent(false);
        /// <summary>
        /// A non-generic Queue filled by the pipe thread and emptied by the dispatcher thread. Both
        /// threads lock SyncRoot around their Enqueue and Dequeue calls.
        /// </summary>
        private static Queue _serverMessages = new Queue();

        public static void CreatePipeServer(string pipeName)
        {
            FenriMex.GarlanixTrace.TraceInformation("[PIPEIPC] [Analytics] Creating Server Message Dispatcher");
            // The dispatcher is started before the pipe server, so a consumer is already waiting
            // when the first message is queued.
            _messageDispatcherThread = new Thread(new ThreadStart(MessageDispatcher));
            _messageDispatcherThread.SetApartmentState(ApartmentState.STA);
            // Background threads do not keep the process alive, so when Main returns or
            // Environment.Exit runs, both threads end without StopPipeServer being called.
            _messageDispatcherThread.IsBackground = true;
            _messageDispatcherThread.Start();

            FenriMex.GarlanixTrace.TraceInformation("[PIPEIPC] [Analytics] Creating PipeServer, pipeName={0}", pipeName);
            _pipeServerThread = new Thread(new ParameterizedThreadStart(PipeServer));
            _pipeServerThread.SetApartmentState(ApartmentState.STA);
            _pipeServerThread.IsBackground = true;
            _pipeServerThread.Start(pipeName);
        }

        public static void StopPipeServer(string pipeName)
        {
            FenriMex.GarlanixTrace.TraceInformation("[PIPEIPC] [Analytics] Stopping PipeServer, pipeName={0}", pipeName);
            // Both threads are aborted before either is joined. Each thread catches
            // ThreadAbortException and logs it, and the pipe thread's finally block disposes the
            // pipe. Thread.Abort exists only on .NET Framework, and pipeName is used here only in
            // the log lines.
            _pipeServerThread.Abort();
            _messageDispatcherThread.Abort();
            _pipeServerThread.Join();
            _messageDispatcherThread.Join();
            FenriMex.GarlanixTrace.TraceInformation("[PIPEIPC] [Analytics] PipeServer stopped");
        }

        private static void MessageDispatcher()
        {
            try
            {
                while (true)
                {
                    // Blocks until PipeServer signals that at least one new message is queued.
                    _serverMessageAvailableEvent.WaitOne();
                    // Count is read outside the lock. This is the only thread that dequeues, so a
                    // nonzero count cannot drop to zero before the Dequeue below.
                    while (_serverMessages.Count > 0)
                    {
                        string message;
                        lock (_serverMessages.SyncRoot)
                        {
                            message = (string)_serverMessages.Dequeue();
                        }
                        FenriMex.GarlanixTrace.TraceInformation("[PIPEIPC] [Analytics] Processing message={0}", message);
                        // Each message's failure is caught and logged here, so one malformed
                        // message does not stop the rest from being processed.
                        try
                        {
                            ProcessMessage(message);
                        }
                        catch (NullReferenceException)
                        {
                            FenriMex.GarlanixTrace.TraceWarning("[PIPEIPC] [Analytics] [WARN]: PipeServer ProcessMessage caught NullReferenceException");
                        }
                        catch (System.Exception exc)
                        {
                            FenriMex.GarlanixTrace.TraceWarning("[PIPEIPC] [Analytics] [WARN] Caught exception in PipeServer ProcessMessage: {0}, Message: {1}", exc.Message, message);
                        }
                        FenriMex.GarlanixTrace.TraceInformation("[PIPEIPC] [Analytics] Done processing message");
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // An abort from StopPipeServer ends the loop here. Any other exception escaping
                // the per-message handler also ends the dispatcher for good, after which queued
                // messages are never processed.
                FenriMex.GarlanixTrace.TraceInformation("[PIPEIPC] [Analytics] PipeServer MessageDispatcher aborted");
            }
            catch (System.Exception exc)
            {
                FenriMex.GarlanixTrace.TraceWarning("[PIPEIPC] [Analytics] [WARN] Caught exception in PipeServer MessageDispatcher: {0}", exc.Message);
            }
        }

        private static void PipeServer(object pipeName)
        {
            // On .NET Framework, Encoding.Default is the system's active code page, so senders
            // must write text in that encoding. The decoder carries partial multi-byte sequences
            // from one read to the next.
            Decoder decoder = Encoding.Default.GetDecoder();
            byte[] bytes = new byte[_bufferSize];
            char[] chars = new char[_bufferSize];
            int numBytes = 0;
            StringBuilder msg = new StringBuilder();

            try
            {
                // Allows a single server instance, inbound only. It uses message mode so that
                // IsMessageComplete marks where each client write ends.
                _pipeServer = new NamedPipeServerStream((string)pipeName, PipeDirection.In, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous);

                while (true)
                {
                    FenriMex.GarlanixTrace.TraceInformation("[PIPEIPC] [Analytics] PipeServer thread waiting for connection, pipeName={0}", pipeName);
                    // Blocks until a client connects. With one instance, only one client is served
                    // at a time.
                    _pipeServer.WaitForConnection();

                    do
                    {
                        // Empties the builder so each queued string holds exactly one pipe
                        // message.
                        msg.Length = 0;
                        do
                        {
                            // A message longer than 256 bytes arrives in several reads. For
                            // example, a 600-byte message is read as 256, 256 and 88 bytes, with
                            // IsMessageComplete false after the first two reads.
                            numBytes = _pipeServer.Read(bytes, 0, _bufferSize);
                            if (numBytes > 0)
                            {
                                int charLen = decoder.GetCharCount(bytes, 0, numBytes);
                                // Passing false for flush keeps a multi-byte character that is
                                // split across two reads pending in the decoder, instead of
                                // emitting a replacement character.
                                decoder.GetChars(bytes, 0, numBytes, chars, 0, false);
                                msg.Append(chars, 0, charLen);
                            }
                        } while (numBytes > 0 && !_pipeServer.IsMessageComplete);

                        // Clears any leftover decoder state, so the tail of one message cannot
                        // leak into the next.
                        decoder.Reset();

                        // A read of 0 bytes means the client closed its end. Whatever text was
                        // gathered for that read is not queued.
                        if (numBytes > 0)
                        {
                            lock (_serverMessages.SyncRoot)
                            {
                                _serverMessages.Enqueue(msg.ToString());
                            }
                            // Set is called after the lock is released, so the dispatcher can
                            // dequeue at once.
                            _serverMessageAvailableEvent.Set();
                        }
                    } while (numBytes != 0);
                    // Runs once the client has closed its end. The loop then waits for the next
                    // client on the same instance.
                    _pipeServer.Disconnect();
                }
            }
            catch (ThreadAbortException exc)
            {
                // An abort or any other exception ends this server permanently. The finally block
                // then frees the pipe name.
                FenriMex.GarlanixTrace.TraceError("[PIPEIPC] [Analytics] MgrToAnalytics pipe server aborted: {0}", exc.Message);
            }
            catch (System.Exception exc)
            {
                FenriMex.GarlanixTrace.TraceError("[PIPEIPC] [Analytics] [ERROR] Caught exception in MgrToAnalytics pipe server: {0}", exc.Message);
            }
            finally
            {
                // Frees the single pipe instance, so a server created again can take the name.
                _pipeServer?.Dispose();
            }
        }

        public static void ProcessMessage(string msg)
        {
            // The whole message must be valid JSON, or parsing throws before any handler runs.
            // MessageDispatcher catches and logs that exception.
            var jsonMsg = JsonConvert.DeserializeObject<JObject>(msg);
            FenriMex.GarlanixTrace.TraceInformation("[Analytics] Message received: {0}", msg);

            if (string.IsNullOrEmpty(msg))
                return;

            // The "id" token is converted to UInt32. A missing or non-numeric id throws, and
            // MessageDispatcher logs it.
            switch ((UInt32)jsonMsg["id"])
            {
                // The opened cases send nothing. Only the matching closed case sends what the
                // processor returns.
                case (uint)AnalyticsPipeMessageIDs.ADVANCED_SETTINGS_OPENED:
                    FenriMex.GarlanixTrace.TraceInformation("[Analytics] ADVANCED_SETTINGS_OPENED received");
                    PresentationProcessor.ProcessAdvancedSettingsEvent(jsonMsg, false);
                    break;
                case (uint)AnalyticsPipeMessageIDs.ADVANCED_SETTINGS_CLOSED:
                    FenriMex.GarlanixTrace.TraceInformation("[Analytics] ADVANCED_SETTINGS_CLOSED received");
                    SendEventToDeskMetrics(EventNamesEnum.Advanced_Settings_Changed.ToString(), PresentationProcessor.ProcessAdvancedSettingsEvent(jsonMsg, true));
                    break;
                case (uint)AnalyticsPipeMessageIDs.BATTERY_ALERT:
                    FenriMex.GarlanixTrace.TraceInformation("[Analytics] BATTERY_ALERT received");
                    BatteryAlertEvent thisEvent = new BatteryAlertEvent(jsonMsg);
                    // The event is sent only when BatteryAlert returns false for this alert's
                    // popup flag.
                    if (PresentationProcessor.BatteryAlert(thisEvent.IsPopup()) == false)
                        SendEventToDeskMetrics(EventNamesEnum.Battery_Alert.ToString(), thisEvent);
                    break;
                case (uint)AnalyticsPipeMessageIDs.PRESENTATION_STARTED:
                    FenriMex.GarlanixTrace.TraceInformation("[Analytics] PRESENTATION_STARTED received");
                    PresentationProcessor.PresentationStarted(jsonMsg);
                    break;
                case (uint)AnalyticsPipeMessageIDs.PRESENTATION_ENDED:
                    FenriMex.GarlanixTrace.TraceInformation("[Analytics] PRESENTATION_ENDED received");
                    PresentationProcessor.PresentationEnded();
                    break;
                case (uint)AnalyticsPipeMessageIDs.KEYSTROKE:
                    FenriMex.GarlanixTrace.TraceInformation("[Analytics] KEYSTROKE received");
                    PresentationProcessor.KeystrokeReceived(jsonMsg);
                    break;
                case (uint)AnalyticsPipeMessageIDs.TIMER_EVENT:
                    FenriMex.GarlanixTrace.TraceInformation("[Analytics] TIMER_EVENT received");
                    // Timer events are dropped unless PresentationProcessor reports that a
                    // presentation is running.
                    if(PresentationProcessor.IsPresentationRunning() == true)
                        SendEventToDeskMetrics( EventNamesEnum.Timer_Event.ToString(), new TimerEvent(jsonMsg));
                    else
                        FenriMex.GarlanixTrace.TraceInformation("[Analytics] TIMER_EVENT not sent off, no presentation running.");
                    break;
                case (uint)AnalyticsPipeMessageIDs.CHARGING_EVENT:
                    FenriMex.GarlanixTrace.TraceInformation("[Analytics] CHARGING_EVENT received");
                    // Sent only when the processor returns an object.
                    DischargeTime dischargeTime = ChargeProcessor.Process(jsonMsg);
                    if(dischargeTime != null)
                        SendEventToDeskMetrics(EventNamesEnum.Charging_Event.ToString(), dischargeTime);
                    break;
                case (uint)AnalyticsPipeMessageIDs.ACTIVE_SETTINGS_HIGHLIGHT_OPENED:
                    FenriMex.GarlanixTrace.TraceInformation("[Analytics] ACTIVE_SETTINGS_HIGHLIGHT_OPENED received");
                    ActiveSettings_Pointer_Processor.ActiveSettingOpened(jsonMsg);
                    break;
                case (uint)AnalyticsPipeMessageIDs.ACTIVE_SETTINGS_HIGHLIGHT_CLOSED:
                    FenriMex.GarlanixTrace.TraceInformation("[Analytics] ACTIVE_SETTINGS_HIGHLIGHT_CLOSED received");
                    SendEventToDeskMetrics(EventNamesEnum.Pointer_Changed.ToString(), ActiveSettings_Pointer_Processor.ActiveSettingClosed(jsonMsg));
                    break;
                case (uint)AnalyticsPipeMessageIDs.ACTIVE_SETTINGS_HOLD_NEXT_OPENED:
                    FenriMex.GarlanixTrace.TraceInformation("[Analytics] ACTIVE_SETTINGS_CUSTOM_ACTION_OPENED received");
                    ActiveSettings_HoldButton_Processor.HoldButtonOpened(jsonMsg, true);
                    break;
                case (uint)AnalyticsPipeMessageIDs.ACTIVE_SETTINGS_HOLD_BACK_OPENED:
                    FenriMex.GarlanixTrace.TraceInformation("[Analytics] ACTIVE_SETTINGS_CUSTOM_ACTION_OPENED received");
                    ActiveSettings_HoldButton_Processor.HoldButtonOpened(jsonMsg, false);
                    break;
                case (uint)AnalyticsPipeMessageIDs.ACTIVE_SETTINGS_HOLD_BUTTON_CLOSED:
                    FenriMex.GarlanixTrace.TraceInformation("[Analytics] ACTIVE_SETTINGS_CUSTOM_ACTION_CLOSED received");
                    // The category is taken from the processor's _currCustomAction rather than
                    // from EventNamesEnum. C# evaluates arguments left to right, so it is read
                    // before HoldButtonClosed runs.
                    SendEventToDeskMetrics(ActiveSettings_HoldButton_Processor._currCustomAction.ToString(), ActiveSettings_HoldButton_Processor.HoldButtonClosed(jsonMsg));
                    break;
                case (uint)AnalyticsPipeMessageIDs.ACTIVE_SETTINGS_TIMER_OPENED:
                    FenriMex.GarlanixTrace.TraceInformation("[Analytics] ACTIVE_SETTINGS_TIMER_OPENED received");
                    ActiveSettings_Timer_Processor.ActiveSettingOpened(jsonMsg);
                    break;
                case (uint)AnalyticsPipeMessageIDs.ACTIVE_SETTINGS_TIMER_CLOSED:
                    FenriMex.GarlanixTrace.TraceInformation("[Analytics] ACTIVE_SETTINGS_TIMER_CLOSED received");
                    SendEventToDeskMetrics(EventNamesEnum.Timer_Changed.ToString(), ActiveSettings_Timer_Processor.ActiveSettingClosed(jsonMsg));
                    break;
                case (uint)AnalyticsPipeMessageIDs.ONBOARDING_CLOSED:
                    FenriMex.GarlanixTrace.TraceInformation("[Analytics] ONBOARDING_CLOSED received");
                    SendEventToDeskMetrics(EventNamesEnum.Onboarding_Closed.ToString(), new OnboardingClosed(jsonMsg));
                    break;
                case (uint)AnalyticsPipeMessageIDs.DFU_FAILED:
                    FenriMex.GarlanixTrace.TraceInformation("[Analytics] DFU_FAILED received");
                    SendEventToDeskMetrics(EventNamesEnum.DFU_Failed.ToString(), new DFUFailed(jsonMsg));
                    break;
                case (uint)AnalyticsPipeMessageIDs.CURSOR_STATUS:
                    FenriMex.GarlanixTrace.TraceInformation("[Analytics] CURSOR_STATUS received");
                    // A missing cursor_status key reaches Convert.ToInt32 as null and becomes 0,
                    // which is CursorEnumFromManager.Undefined.
                    PresentationProcessor.CursorSet(Convert.ToInt32(jsonMsg["cursor_status"]));
                    break;
                case (uint)AnalyticsPipeMessageIDs.CONNECTION_FAILURE:
                    FenriMex.GarlanixTrace.TraceInformation("[Analytics] CONNECTION_FAILURE received");
                    SendEventToDeskMetrics(EventNamesEnum.Connection_Failure.ToString(), new ConnectionFailure(jsonMsg));
                    break;
                case (uint)AnalyticsPipeMessageIDs.DEVICE_ARRIVED:
                    FenriMex.GarlanixTrace.TraceInformation("[Analytics] DEVICE_ARRIVED received");
                    SendEventToDeskMetrics(EventNamesEnum.Device_Arrived.ToString(), Device_Arrival_Processor.DeviceArrived(jsonMsg));
                    break;
                default:
                    // Logs the id in both decimal and hex. For example, WM_APP shows as "2000
                    // (0x7d0)".
                    FenriMex.GarlanixTrace.TraceInformation("[PIPEIPC] [Analytics] ERROR: Analytics - Unknown IPC message type received! Message ID: {0} (0x{0:x})", jsonMsg["id"]);
                    break;
            }
        }

        public static void SendEventToDeskMetrics(string Category, object Event)
        {

            // A null event, such as one a processor returns, is logged and dropped.
            if (Event != null)
            {
                if (!Program.UserOptIn)
                {
                    FenriMex.GarlanixTrace.TraceInformation("[Analytics] User opted out of the data collection.");

                    // Opted-out events are not sent but are still written to the QA file. Their
                    // category gets "OPTED-OUT" appended, for example "Timer_EventOPTED-OUT".
                    SaveJSONForQA(Category + "OPTED-OUT", Newtonsoft.Json.JsonConvert.SerializeObject(Event, Newtonsoft.Json.Formatting.Indented));
                    return;
                }

                // The event is sent first and saved afterwards. If the send throws, the local copy
                // is skipped and the exception reaches ProcessMessage's caller.
                MyDeskMetricsClient.Send(Category, Event);
                SaveJSONForQA(Category, JsonConvert.SerializeObject(Event, Formatting.Indented));
                FenriMex.GarlanixTrace.TraceInformation("[Analytics] {0} event sent of to deskmetrics", Category);

            }
            else
            {
                FenriMex.GarlanixTrace.TraceInformation("[Analytics] {0} event was null. Not sent.", Category);
            }
        }

        public static void SaveJSONForQA(string category, string JSON)
        {
            // A machine-wide registry value names the output file. When that value is absent or
            // empty, nothing is written.
            string fileSaveLocation = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Logishrd\\Analytics", "PrintAnalyticsToLocation", null) as string;

            if (string.IsNullOrEmpty(fileSaveLocation))
                return;

            // Only appends to a file that already exists; this method never creates it.
            if (File.Exists(fileSaveLocation))
            {
                using (StreamWriter w = File.AppendText(fileSaveLocation))
                {
                    // Each entry is framed by a header line, holding the local time and category,
                    // and a closing dashed line.
                    w.WriteLine("---------------- " + DateTime.Now.ToString() + ": " + category + " ------------------------------------");
                    w.Write(JSON);
                    w.WriteLine("\n-------------------------------------------------------------");
                }
            }
        }
    }
}
