/*
 * Receives messages sent to the UI process over a named pipe and turns them into calls on an
 * IpcCommunicator. CreatePipeServer starts two background threads. One reads whole pipe messages,
 * decodes them to text, puts each on a locked queue and sets an event. The other wakes on that
 * event, drains the queue and runs ProcessMessage for each string on the WPF application's
 * dispatcher thread. ProcessMessage reads the numeric id from the JSON, deserializes the matching
 * message type, then raises a notification, logs, replies or reports to analytics. StopPipeServer
 * aborts and joins both threads, so CreatePipeServer must have run before it.
 */
using FenleRix.IPC.Message;
using FenleRix.IPC.Types;
using FenleRix.IPC.Utility;
using FenleRix.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading;
using System.IO.Pipes;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace FenleRix.Util
{
    public class NamedPipeUiToMgr
    {
        public static NamedPipeUiToMgr Instance = new NamedPipeUiToMgr();
    }

    /// <summary>
    /// All state here is static, so there is one pipe reader, one dispatcher and one communicator
    /// per process, shared by both worker threads.
    /// </summary>
    public class NamedPipeMgrToUiService
    {
        /// <summary>
        /// Target of the notifications raised by ProcessMessage; it is stored before either worker
        /// thread starts, so any message they handle finds it set.
        /// </summary>
        private static IpcCommunicator _ipcCommunicator;
        public static void CreatePipeServer(string pipeName, IpcCommunicator ipcCommunicator)
        {
            _ipcCommunicator = ipcCommunicator;
            Logger.Instance.LogInfo("[PIPEIPC] Creating Server Message Dispatcher");
            // The dispatcher starts first so it is already waiting on the event; a message queued
            // earlier would still be handled, since it stays queued and the event stays signaled
            // until a wait consumes it.
            _messageDispatcherThread = new Thread(MessageDispatcher);
            _messageDispatcherThread.SetApartmentState(ApartmentState.STA);
            // Background threads do not keep the process alive once its foreground threads have
            // ended.
            _messageDispatcherThread.IsBackground = true;
            _messageDispatcherThread.Start();

            Logger.Instance.LogInfo("[PIPEIPC] Creating PipeServer, pipeName=" + pipeName);
            _pipeServerThread = new Thread(PipeServer);
            _pipeServerThread.SetApartmentState(ApartmentState.STA);
            _pipeServerThread.IsBackground = true;
            // The pipe name reaches PipeServer as its object parameter through Start.
            _pipeServerThread.Start(pipeName);
        }

        public static void StopPipeServer(string pipeName)
        {
            Logger.Instance.LogInfo("[PIPEIPC] Stopping PipeServer, pipeName=" + pipeName);
            // Aborting raises ThreadAbortException in each thread, which its handler catches and
            // logs; the pipe thread's finally block then disposes the pipe.
            _pipeServerThread.Abort();
            _messageDispatcherThread.Abort();
            // Join waits until each thread has finished, including its catch and finally blocks,
            // so the pipe is disposed by the time completion is logged.
            _pipeServerThread.Join();
            _messageDispatcherThread.Join();
            Logger.Instance.LogInfo("[PIPEIPC] PipeServer stopped");
        }

        /// <summary>
        /// Consumer side of the queue; it runs until aborted or until an exception escapes the
        /// per-message handler, for example from Invoke itself, after which the thread ends and no
        /// further messages are processed.
        /// </summary>
        private static void MessageDispatcher()
        {
            try
            {
                while (true)
                {
                    // An AutoResetEvent releases this wait once and then resets itself, so several
                    // Set calls made while messages pile up collapse into a single wake.
                    _serverMessageAvailableEvent.WaitOne();
                    // Because wakes can collapse, this inner loop drains every queued message
                    // after each wake instead of taking just one.
                    while (_serverMessages.Count > 0)
                    {
                        string msg;

                        // The lock pairs with the Enqueue in PipeServer, since the non-generic
                        // Queue is not thread-safe on its own.
                        lock (_serverMessages.SyncRoot)
                        {
                            msg = (string)_serverMessages.Dequeue();
                        }

                        Logger.Instance.LogInfo("[PIPEIPC] Processing message=" + msg);

                        // Invoke is synchronous: messages run on the UI thread one at a time in
                        // arrival order, and this thread waits for each one before dequeuing the
                        // next.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Every exception is contained per message, so one message with a
                            // missing field or invalid JSON does not stop the loop.
                            try
                            {
                                ProcessMessage(msg);
                            }
                            catch (Exception exc)
                            {
                                Logger.Instance.LogError("[PIPEIPC] [WARN]: PipeServer ProcessMessage caught " + exc.GetType().Name + ": " + exc.Message);
                            }
                        });
                    }
                }
            }
            catch (ThreadAbortException)
            {
                Logger.Instance.LogInfo("[PIPEIPC] PipeServer MessageDispatcher aborted");
            }
            catch (Exception exc)
            {
                Logger.Instance.LogError("[PIPEIPC] [WARN] Caught exception in PipeServer MessageDispatcher: " + exc.Message);
            }
        }

        /// <summary>
        /// Producer side of the queue; it serves one client at a time and turns each complete pipe
        /// message into one queued string. Example: a 600-byte message arrives as reads of 256, 256
        /// and 88 bytes; IsMessageComplete is false after the first two reads and true after the
        /// third, so all three chunks join into one string.
        /// </summary>
        private static void PipeServer(object pipeName)
        {
            // One Decoder is reused across reads so that a multi-byte character split across two
            // 256-byte chunks is still decoded whole; Encoding.Default decides how bytes map to
            // characters.
            Decoder decoder = Encoding.Default.GetDecoder();
            Byte[] bytes = new Byte[_bufferSize];
            char[] chars = new char[_bufferSize];
            int numBytes = 0;
            StringBuilder msg = new StringBuilder();

            try
            {
                // The pipe is inbound only and allows at most one server instance for this name;
                // Message mode makes IsMessageComplete mark the boundaries the sender wrote.
                _pipeServer = new NamedPipeServerStream((string)pipeName, PipeDirection.In, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous);
                while (true)
                {
                    Logger.Instance.LogInfo("[PIPEIPC] PipeServer thread waiting for connection, pipeName=" + pipeName);
                    // Blocks until a client connects; after that client disconnects, the outer
                    // loop comes back here for the next one.
                    _pipeServer.WaitForConnection();

                    do
                    {
                        // Clearing the builder keeps each queued string to exactly one message.
                        msg.Length = 0;
                        do
                        {
                            // A read of 0 bytes means the client closed its end; that ends the
                            // inner loop, skips queuing and then ends the per-connection loop.
                            numBytes = _pipeServer.Read(bytes, 0, _bufferSize);
                            if (numBytes > 0)
                            {
                                // GetCharCount gives how many characters this chunk yields, so
                                // only those are appended from the reused chars buffer, which may
                                // still hold old characters past that count.
                                int charCount = decoder.GetCharCount(bytes, 0, numBytes);
                                decoder.GetChars(bytes, 0, numBytes, chars, 0);
                                msg.Append(chars, 0, charCount);
                            }
                        } while (numBytes > 0 && !_pipeServer.IsMessageComplete);

                        // Clears any bytes the decoder held back, so they cannot run into the next
                        // message.
                        decoder.Reset();
                        // A message is queued only when its final read returned bytes, so text
                        // gathered before a mid-message disconnect is dropped.
                        if (numBytes > 0)
                        {
                            lock (_serverMessages.SyncRoot)
                            {
                                _serverMessages.Enqueue(msg.ToString());
                            }
                            // Signaled after the lock is released; the dispatcher then wakes and
                            // drains the queue.
                            _serverMessageAvailableEvent.Set();
                        }
                    } while (numBytes != 0); // Break on failure or disconnected

                    // Disconnect frees the single instance so that WaitForConnection can accept
                    // the next client on the same pipe.
                    _pipeServer.Disconnect();
                }
            }
            catch (ThreadAbortException exc)
            {
                // Either catch ends this thread for good and no new server is started, so messages
                // stop arriving until CreatePipeServer runs again.
                Logger.Instance.LogInfo("[PIPEIPC] MgrToUi pipe server aborted: " + exc.Message);
            }
            catch (Exception exc)
            {
                Logger.Instance.LogInfo("[PIPEIPC] [ERROR] Caught exception in MgrToUi pipe server: " + exc.Message);
            }
            finally
            {
                // Frees the single pipe instance, so a server created again can take the name.
                _pipeServer?.Dispose();
            }
        }

        /// <summary>
        /// When called from MessageDispatcher, this runs on the UI thread. The JSON is read twice:
        /// first as MessageBase only to get id, then as the concrete type for that id. Json.NET
        /// ignores keys the target type lacks by default, so the first parse works for every
        /// message kind.
        /// </summary>
        public static void ProcessMessage(string msg)
        {
            Logger.Instance.LogInfo("IPC message received: " + msg.Trim());

            // An empty string returns here without notifying anyone.
            if (string.IsNullOrEmpty(msg)) return;

            // The JSON text "null" deserializes to null, and mb.id then throws
            // NullReferenceException. Invalid JSON throws a JsonException; the dispatcher catches
            // and logs both per message.
            MessageBase mb = JsonConvert.DeserializeObject<MessageBase>(msg);
            // Each case casts its enum member to uint so that it compares with the numeric wire
            // id.
            switch (mb.id)
            {
                case (uint)IpcMessageIds.ID_DEVICE_ARRIVAL:
                    {
                        MgrToUiMessages.DeviceArrival ud = JsonConvert.DeserializeObject<MgrToUiMessages.DeviceArrival>(msg);
                        // The enum casts do not check range, so an unknown number becomes an
                        // unnamed enum value and is passed on as is.
                        var deviceArrivedEventArgs = new TaltaRel.DeviceArrivedEventArgs(ud.device_id, ud.extended_modelid, (DeviceType)ud.device_type, ud.connection_status, (ConnectionType)ud.connection_type, (PairingMethodType)ud.pairing_method, (BatteryStatus)ud.battery_status, ud.battery_level, ud.device_name, ud.device_support_type, ud.parent_receiver_id, ud.slot_number);
                        // The x4 format prints the id as lowercase hex padded to four digits; for
                        // example, device_id 4660 logs as 0x1234, and larger ids print with more
                        // digits.
                        Logger.Instance.LogInfo(string.Format("[PIPEIPC] Received Device Arrival. DevId: 0x{0:x4}, DevType: {1}, ConnStat: {2}, ConnType: {3}, PairMethod: {4}, BatteryStatus: {5}, ChargeLevel: {6}, DeviceName: {7}, DeviceSupported: {8}, ParentReceiverId: {9}, SlotNumber: {10}", deviceArrivedEventArgs.DeviceId, deviceArrivedEventArgs.DeviceType, deviceArrivedEventArgs.ConnectivityStatus, deviceArrivedEventArgs.ConnectivityType, deviceArrivedEventArgs.PairingType, deviceArrivedEventArgs.BatteryStatus, deviceArrivedEventArgs.ChargeLevel, deviceArrivedEventArgs.DeviceName, deviceArrivedEventArgs.DeviceSupported, deviceArrivedEventArgs.ParentReceiverId, deviceArrivedEventArgs.SlotNumber));
                        _ipcCommunicator.NotifyDeviceArrived(deviceArrivedEventArgs);
                    }
                    break;

                case (uint)IpcMessageIds.ID_DEVICE_REMOVAL:
                    {
                        MgrToUiMessages.DeviceRemoval ud = JsonConvert.DeserializeObject<MgrToUiMessages.DeviceRemoval>(msg);
                        var e2 = new TaltaRel.DeviceDepartedEventArgs(ud.device_id, (DeviceType)ud.device_type, ud.connection_status, (ConnectionType)ud.connection_type, (PairingMethodType)ud.pairing_method, ud.parent_receiver_id, ud.slot_number);
                        Logger.Instance.LogInfo(string.Format("[PIPEIPC] Received Device Removal. DevId: 0x{0:x4}, ParentReceiverId: {1}, SlotNumber: {2}", e2.DeviceId, e2.ParentReceiverId, e2.SlotNumber));
                        _ipcCommunicator.NotifyDeviceDeparted(e2);
                    }
                    break;

                case (uint)IpcMessageIds.ID_ENUMERATION_START:
                    Logger.Instance.LogInfo("[PIPEIPC] Received Start of Device Enumeration.");
                    _ipcCommunicator.NotifyEnumerationStarted();
                    break;

                case (uint)IpcMessageIds.ID_ENUMERATION_END:
                    Logger.Instance.LogInfo("[PIPEIPC] Received End of Device Enumeration.");
                    _ipcCommunicator.NotifyEnumerationFinished();
                    break;

                case (uint)IpcMessageIds.ID_BATTERY_STATUS:
                    {
                        MgrToUiMessages.BatteryStat bs = JsonConvert.DeserializeObject<MgrToUiMessages.BatteryStat>(msg);
                        // Battery status and battery critical messages share BatteryStat and build
                        // the same event args; only the notification they call differs.
                        var e2 = new TaltaRel.BatteryStatusChangedEventArgs(bs.slot_number, (uint)bs.device_id, (BatteryStatus)bs.battery_status, bs.battery_level);
                        Logger.Instance.LogInfo(string.Format("[PIPEIPC] Received Battery Status Changed. DevId: 0x{0:x4}, BattStat: {1}, BattLev: {2}", e2.DeviceId, e2.Status, e2.ChargeLevel));
                        _ipcCommunicator.NotifyBatteryStatusChanged(e2);
                    }
                    break;

                case (uint)IpcMessageIds.ID_BATTERY_CRITICAL:
                    {
                        MgrToUiMessages.BatteryStat bs = JsonConvert.DeserializeObject<MgrToUiMessages.BatteryStat>(msg);
                        var e2 = new TaltaRel.BatteryStatusChangedEventArgs(bs.slot_number, (uint)bs.device_id, (BatteryStatus)bs.battery_status, bs.battery_level);
                        Logger.Instance.LogInfo(string.Format("[PIPEIPC] Received Battery Status Critical Changed. DevId: 0x{0:x4}, BattStat: {1}, BattLev: {2}", e2.DeviceId, e2.Status, e2.ChargeLevel));
                        _ipcCommunicator.NotifyBatteryStatusCriticalChanged(e2);
                    }
                    break;

                case (uint)IpcMessageIds.ID_CONNECT_STATUS:
                    {
                        MgrToUiMessages.ConnectivityStat cs = JsonConvert.DeserializeObject<MgrToUiMessages.ConnectivityStat>(msg);
                        var e2 = new TaltaRel.ConnectivityStatusChangedEventArgs(cs.slot_number, cs.conn_status, cs.device_id);
                        Logger.Instance.LogInfo(string.Format("[PIPEIPC] Received Connection Status Changed. DevId: 0x{0:x4}, ConnStat: {1}", e2.DeviceId, e2.Status));
                        _ipcCommunicator.NotifyConnectivityStatusChanged(e2);
                    }
                    break;

                case (uint)IpcMessageIds.ID_FIRMWARE:
                    {
                        MgrToUiMessages.FirmwareVer fw = JsonConvert.DeserializeObject<MgrToUiMessages.FirmwareVer>(msg);
                        // The FirmwareVersion is built from the three ushort parts, and only its
                        // Value is passed into the event args.
                        FirmwareVersion firmwareVersion = new FirmwareVersion(fw.fw_version, fw.fw_revision, fw.fw_build);
                        var args = new TaltaRel.FirmwareVersionChangedEventArgs(fw.device_id, firmwareVersion.Value, fw.parent_receiver_id, fw.slot_number);
                        Logger.Instance.LogInfo(string.Format("[PIPEIPC] Received Device Firmware Version. Device id: 0x{0:x4}, Firmware version: {1}, ParentReceiverId: {2}, SlotNumber: {3}", args.DeviceId, args.Version, args.ParentReceiverId, args.SlotNumber));
                        _ipcCommunicator.NotifyFirmware(args);
                    }
                    break;

                case (uint)IpcMessageIds.ID_SW_UPDATE:
                    {
                        MgrToUiMessages.SwUpdate fw = JsonConvert.DeserializeObject<MgrToUiMessages.SwUpdate>(msg);

                        // This nested switch has no default, so any other software_id value is
                        // ignored without a log line.
                        switch (fw.software_id)
                        {
                            case (uint)SoftwareUpdateId.Software:
                                Logger.Instance.LogInfo(string.Format("[PIPEIPC] Received Software Update message. UpdateId {0}", fw.software_id));
                                _ipcCommunicator.NotifySoftwareUpdate();
                                break;

                            // A DeviceFirmware update raises the same notification as
                            // ID_DFU_IS_AVAILABLE.
                            case (uint)SoftwareUpdateId.DeviceFirmware:
                                Logger.Instance.LogInfo(string.Format("[PIPEIPC] Received Firmware Update message. UpdateId {0}", fw.software_id));
                                _ipcCommunicator.NotifyDFUArrived();
                                break;
                        }
                    }
                    break;

                case (uint)IpcMessageIds.ID_BUTTON_SWAP_STATE:
                    {
                        MgrToUiMessages.SwapStat swapState = JsonConvert.DeserializeObject<MgrToUiMessages.SwapStat>(msg);
                        var args = new TaltaRel.ButtonSwapStateEventArgs((GlobalButtonSwapState)swapState.button_swap_state);
                        Logger.Instance.LogInfo(string.Format("[PIPEIPC] Received Global Button Swap State: {0}", args.State));
                    }
                    break;

                case (uint)IpcMessageIds.ID_BLUETOOTH_RADIO_STATE:
                    {
                        MgrToUiMessages.BlueToothRadioStat eventArgsObject = JsonConvert.DeserializeObject<MgrToUiMessages.BlueToothRadioStat>(msg);
                        var args = new TaltaRel.BluetoothRadioStatusEventArgs(eventArgsObject.bt_radio_available, eventArgsObject.ble_supported);
                        Logger.Instance.LogInfo(string.Format("[PIPEIPC] Received Bluetooth Radio Status. Available: {0}, BLE Supported: {1}", args.Available, args.BLE_Supported));
                        _ipcCommunicator.NotifyBluetoothRadioStatus(args);
                    }
                    break;

                case (uint)IpcMessageIds.ID_HOST_INFO:
                    {
                        MgrToUiMessages.HostInfo eventArgsObject = JsonConvert.DeserializeObject<MgrToUiMessages.HostInfo>(msg);
                        Logger.Instance.LogInfo(string.Format("[PIPEIPC] Received Host Info (feature 1814). DevId: {0}, CurChan: {1}, NumHosts: {2}", eventArgsObject.device_id, eventArgsObject.current_host, eventArgsObject.number_of_hosts));
                    }
                    break;

                // Reply to UI query for Primary Enumeration Status
                case (uint)IpcMessageIds.ID_PRIMARY_ENUM_STATUS:
                    {
                        // The query's body is not deserialized; the reply sent through PostToMgr
                        // carries these two fixed values.
                        var bReceiverRequestedOrHadControl = PrimaryEnumerationStatus.Requested;
                        var bIsEnumerating = false;
                        Logger.Instance.LogInfo($"[PIPEIPC] Received Query for Primary Enumeration Status. Status: {bReceiverRequestedOrHadControl}, IsEnumerating: {bIsEnumerating}");
                        PostToMgr.SendPrimaryEnumerationStatus(bReceiverRequestedOrHadControl, bIsEnumerating);
                    }
                    break;

                case (uint)IpcMessageIds.ID_OPEN_LOCK_STATE:
                    {
                        MgrToUiMessages.OpenLockStatus status = JsonConvert.DeserializeObject<MgrToUiMessages.OpenLockStatus>(msg);
                        var args = new TaltaRel.ReceiverOpenLockErrorEventArgs((OpenLockState)status.open_lock_state, (OpenLockError)status.error, status.parent_receiver_id, status.slot_number, status.device_id, status.device_name);
                        Logger.Instance.LogInfo($"[PIPEIPC] Received Receiver Open Lock Status.  OpenLockState: {args.State}, ErrorCode: {args.Error}, ParentReceiverId: {args.ParentReceiverId}, SlotNumber: {args.SlotNumber}, DeviceId: {args.DeviceId}, DeviceName: {args.DeviceName}");
                        _ipcCommunicator.NotifyOpenLockChanged(args);
                    }
                    break;

                case (uint)IpcMessageIds.ID_PROFILE_CHANGE:
                    {
                        MgrToUiMessages.DPIInfo data = JsonConvert.DeserializeObject<MgrToUiMessages.DPIInfo>(msg);
                        var args = new TaltaRel.DpiShiftUpdatedEventArgs(data.device_id, data.profile_id);
                        // The plain x format prints lowercase hex with no padding; for example,
                        // 255 logs as ff.
                        Logger.Instance.LogInfo($"[PIPEIPC] DPI Shift Update Received - Device ID: {data.device_id:x} Profile GUID: {data.profile_id}");
                        break;
                    }

                case (uint)IpcMessageIds.ID_CROSSLINK_DEVICES:
                    {
                        MgrToUiMessages.CrosslinkDevices data = JsonConvert.DeserializeObject<MgrToUiMessages.CrosslinkDevices>(msg);
                        var args = new TaltaRel.CrosslinkDevicesUpdatedEventArgs(data);
                        // If the devices key is absent, the array stays null and Length throws;
                        // the dispatcher's per-message catch logs that.
                        Logger.Instance.LogInfo($"[PIPEIPC] Received Crosslink Devices list - {data.devices.Length} Devices in list");
                        break;
                    }

                case (uint)IpcMessageIds.ID_REFRESH_UI:
                    {
                        var e2 = new TaltaRel.GlobalSettingsUpdatedEventArgs();
                        Logger.Instance.LogInfo("[PIPEIPC] Received Global Settings update message");
                    }
                    break;

                case (uint)IpcMessageIds.ID_HOST_INFO_1815:
                    {
                        MgrToUiMessages.HostInfo1815Frame e2 = JsonConvert.DeserializeObject<MgrToUiMessages.HostInfo1815Frame>(msg);
                        Logger.Instance.LogInfo("[PIPEIPC] Received 1815 Host Info message");
                    }
                    break;

                case (uint)IpcMessageIds.ID_HOST_INFO_4531:
                    {
                        MgrToUiMessages.HostInfo4531Frame e2 = JsonConvert.DeserializeObject<MgrToUiMessages.HostInfo4531Frame>(msg);
                        Logger.Instance.LogInfo("[PIPEIPC] Received 4531 Host Info message");
                    }
                    break;

                case (uint)IpcMessageIds.ID_NOTIFY_FEATURE:
                    {
                        // These messages are read as loose JSON rather than typed classes. A
                        // missing key makes GetValue return null, and Value<T> then throws an
                        // ArgumentNullException, which the dispatcher's per-message catch logs.
                        int controlId = JObject.Parse(msg).GetValue("control_id").Value<int>();
                        bool isStart = JObject.Parse(msg).GetValue("start").Value<bool>();
                        var e = new TaltaRel.NotifyFeatureEventArgs();
                        e.ControlId = controlId;
                        e.IsStart = isStart;
                        _ipcCommunicator.NotifyFeature(e);
                    }
                    break;

                case (uint)IpcMessageIds.ID_HEARTBEAT_MSG:
                    {
                        // A missing ping key throws in the same way as the feature case above; the
                        // value goes to NotifyPing unchanged.
                        int ping = JObject.Parse(msg).GetValue("ping").Value<int>();
                        _ipcCommunicator.NotifyPing(ping);
                    }
                    break;

                case (uint)IpcMessageIds.ID_DFU_IS_AVAILABLE:
                    {
                        _ipcCommunicator.NotifyDFUArrived();
                    }
                    break;

                case (uint)IpcMessageIds.ID_DFU_START:
                    {
                        _ipcCommunicator.NotifyDFUStarted();
                    }
                    break;

                case (uint)IpcMessageIds.ID_DFU_SKIP:
                    {
                        _ipcCommunicator.NotifyDFUUpToDate();
                    }
                    break;


                case (uint)IpcMessageIds.ID_DFU_PROGRESS_NOTIFY:
                    {
                        int progressLevel = JObject.Parse(msg).GetValue("progressLevel").Value<int>();
                        TaltaRel.DFUProgressChangedArgs arg = new TaltaRel.DFUProgressChangedArgs();
                        arg.progressLevel = progressLevel;
                        _ipcCommunicator.NotifyDFUProgressChanged(arg);

                        //Do not log progress updates.  It is just too many log lines.
                    }
                    break;

                case (uint)IpcMessageIds.ID_DFU_ERROR_NOTIFY:
                    {
                        // The error code reaches the UI notification first and is then reported to
                        // UIToAnalytics unchanged.
                        int errorCode = JObject.Parse(msg).GetValue("errorCode").Value<int>();
                        TaltaRel.DFUErrorArgs arg = new TaltaRel.DFUErrorArgs();
                        arg.ErrorLevel = errorCode;
                        _ipcCommunicator.NotifyDFUError(arg);

                        UIToAnalytics.UIToAnalytics.DFU_Failed(errorCode);
                    }
                    break;

                case (uint)IpcMessageIds.ID_DFU_STATUS_NOTIFY:
                    {
                        int statusCode = JObject.Parse(msg).GetValue("statusCode").Value<int>();
                        TaltaRel.DFUStatusArgs arg = new TaltaRel.DFUStatusArgs();
                        arg.StatusCode = statusCode;
                        _ipcCommunicator.NotifyDFUStatus(arg);
                    }
                    break;

                //Another app is asking the UI app to show itself
                case (uint)IpcMessageIds.ID_OPEN_UI_MSG:
                    {
                        Logger.Instance.LogInfo("[PIPEIPC] Received Show UI message");
                        _ipcCommunicator.NotifyShowUI();
                    }
                    break;

                // Should never receive these messages on UI IPC handler
                case (uint)IpcMessageIds.ID_ENUMERATION_QUERY:
                case (uint)IpcMessageIds.ID_HWND_HANDLE:
                case (uint)IpcMessageIds.ID_REGISTRY_CHANGE:
                case (uint)IpcMessageIds.ID_ROUTING_CONF:
                case (uint)IpcMessageIds.ID_ROUTING_RESET:
                case (uint)IpcMessageIds.ID_ROUTING_SET:
                case (uint)IpcMessageIds.ID_SW_UPDATE_FORCE_CHECK:
                case (uint)IpcMessageIds.ID_SW_UPDATE_MENU_PRESSED:
                case (uint)IpcMessageIds.ID_GLOBAL_SETTING:
                case (uint)IpcMessageIds.ID_APPLY_SETTING:
                    // The log shows the id in decimal and then in hex; for example, id 26 prints
                    // as 26 (0x1a). Nothing else is done for these ids.
                    Logger.Instance.LogInfo("[PIPEIPC] ERROR: Received UI to Mgr message on UI listener! Message ID: " + mb.id + " (0x" + mb.id.ToString("x") + ")");
                    break;
                
                // Not Supported message
                case (uint)IpcMessageIds.ID_HOST_INFO_1MS_MODE_NOTIFY:
                case (uint)IpcMessageIds.ID_SET_HOST_1MS_MODE_BY_CONNTYPE:
                case (uint)IpcMessageIds.ID_CHANGE_RESO_BEFORE_HELIUM_HANDOVER:
                    Logger.Instance.LogInfo("[PIPEIPC] ERROR: Received unsupported message on UI listener! Message ID: " + mb.id + " (0x" + mb.id.ToString("x") + ")");
                    break;

                case (uint)IpcMessageIds.ID_ONBOARDING_CONTROLLER_CLOSED_MSG:
                    // Both analytics cases read a single key from loose JSON; a missing key
                    // throws, and the dispatcher's per-message catch logs it.
                    UIToAnalytics.UIToAnalytics.Onboarding_Closed((JObject.Parse(msg).GetValue("onboarding_state").Value<string>()));
                    break;
                case (uint)IpcMessageIds.ID_CURSOR_STATE_REPORT_MSG:
                    UIToAnalytics.UIToAnalytics.Cursor_State_Report((JObject.Parse(msg).GetValue("cursor_status").Value<int>()));
                    break;

                default:
                    // Unknown ids are logged and dropped without an exception, so the dispatcher
                    // carries on with the next message.
                    Logger.Instance.LogInfo("[PIPEIPC] ERROR: Unknown IPC message type received! Message ID: " + mb.id  + " (0x" + mb.id.ToString("x") + ")");
                    break;
            }
        }
        /// <summary>
        /// Bytes taken per Read; a longer pipe message takes several reads, which are joined until
        /// IsMessageComplete is true.
        /// </summary>
        static readonly int _bufferSize = 256;
        /// <summary>
        /// Owned by the PipeServer thread, which creates it and disposes it in its finally block.
        /// </summary>
        static NamedPipeServerStream _pipeServer = null;
        static Thread _pipeServerThread = null;
        static Thread _messageDispatcherThread = null;
        /// <summary>
        /// Starts unsignaled; PipeServer sets it after each enqueue, and MessageDispatcher waits on
        /// it.
        /// </summary>
        static AutoResetEvent _serverMessageAvailableEvent = new AutoResetEvent(false);
        /// <summary>
        /// Non-generic queue holding strings, each one a whole decoded message; every Enqueue and
        /// Dequeue locks its SyncRoot.
        /// </summary>
        static Queue _serverMessages = new Queue();
    }
}
