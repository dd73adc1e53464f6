/*
 * Sends messages from this process to a manager process over a named pipe, one JSON object per
 * line. Each public Send method builds a message object, serializes it with Newtonsoft.Json and
 * passes the text to SendMessage. SendMessage starts the single writer thread on first use,
 * enqueues the text under the queue's lock and signals an event. The writer thread sleeps on that
 * event, connects the pipe client when needed, then drains the queue in FIFO order, flushing after
 * each line. A message whose write throws is kept and retried before the rest of the queue, so
 * order holds across failures, and callers never block on the pipe.
 */
using FenleRix.IPC.Message;
using FenleRix.IPC.Types.DFU;
using FenleRix.Util.UiToMgrMessages;
using FenleRix.Util;
using System;
using System.Collections;
using System.IO;
using System.IO.Pipes;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using FenleRix.IPC;
namespace FenleRix.Util
{
  public static class PostToMgr
  {
    /// <summary>
    /// The pipe name joins a fixed prefix and GUID with the session id of the current process. A
    /// process in session 1 opens a name ending in "-1}" and reaches only a server listening under
    /// that exact name. The name is computed once, when the class is first used.
    /// </summary>
    private static string ClientAddress = "PresenterIPC{43934ff4-74ad-4df3-aabf-d1a70657cdbc-" + System.Diagnostics.Process.GetCurrentProcess().SessionId + "}";
    /// <summary>
    /// Auto-reset, so each Set releases one WaitOne and then clears. A Set that arrives while the
    /// writer is busy draining stays signaled, so the next WaitOne returns at once and the queue is
    /// checked again. An enqueued message therefore never waits for some later Set.
    /// </summary>
    private static System.Threading.AutoResetEvent _clientMessageAvailableEvent = new System.Threading.AutoResetEvent(false);
    /// <summary>
    /// Non-generic FIFO of serialized strings shared by callers and the writer thread; every
    /// Enqueue and Dequeue runs inside a lock on its SyncRoot.
    /// </summary>
    private static Queue _clientMessages = new Queue();
    /// <summary>
    /// Null until the first SendMessage, then assigned once in OpenConnection_Async and never
    /// cleared, so at most one writer thread exists per process.
    /// </summary>
    private static Thread _namedPipeClientThread = null;
    /// <summary>
    /// Writer loop, run only on the thread started by OpenConnection_Async. The loop has no break
    /// or return, so the pipe and StreamWriter created here live as long as the thread.
    /// </summary>
    private static void NamedPipeClientThread()
    {
      // The message in flight. It is non-empty only between a Dequeue and a successful flush, so a
      // write that throws leaves the text here for the next pass.
      string str = null;
      // Client end of the pipe on the local machine ("."), opened write-only; a server must be
      // listening under ClientAddress before Connect can succeed.
      using (NamedPipeClientStream pipeClient = new System.IO.Pipes.NamedPipeClientStream(".", ClientAddress, System.IO.Pipes.PipeDirection.Out, System.IO.Pipes.PipeOptions.Asynchronous))
      {
        // Text goes through the StreamWriter buffer; the Flush after each WriteLine pushes every
        // message into the pipe at once instead of waiting for the buffer to fill.
        using (StreamWriter writer = new System.IO.StreamWriter(pipeClient))
        {
          while (true)
          {
            // Waits only when nothing is pending. With a leftover failed message the loop goes
            // straight back to connecting and writing. At start str is null, so the thread first
            // sleeps until the first Set.
            if (string.IsNullOrEmpty(str))
              PostToMgr._clientMessageAvailableEvent.WaitOne();
            // Connect with no timeout waits until a server listens on this name. A thrown error is
            // only logged, and the IsConnected check below then decides whether anything is
            // written.
            if (!pipeClient.IsConnected)
            {
              try
              {
                pipeClient.Connect();
              }
              catch (Exception ex)
              {
                Logger.Instance.LogInfo(string.Format("[OUTPIPE] [ERROR] Caught exception while opening pipe UiToMgr: {0}", ex.Message));
              }
            }
            if (pipeClient.IsConnected)
            {
              try
              {
                // Resends the message kept from a failed write before dequeuing newer ones,
                // keeping FIFO order.
                if (!string.IsNullOrEmpty(str))
                {
                  writer.WriteLine(str);
                  writer.Flush();
                  Logger.Instance.LogInfo(string.Format("[OUTPIPE] Wrote to pipe: {0}", str));
                  str = "";
                }
                // Count is read outside the lock, but only this thread dequeues, so a non-zero
                // count cannot drop before the Dequeue below. Messages enqueued during the drain
                // go out in the same pass.
                while (PostToMgr._clientMessages.Count > 0)
                {
                  lock (PostToMgr._clientMessages.SyncRoot)
                    str = (string) PostToMgr._clientMessages.Dequeue();
                  writer.WriteLine(str);
                  writer.Flush();
                  Logger.Instance.LogInfo(string.Format("[OUTPIPE] Wrote to pipe: {0}", str));
                  str = "";
                }
              }
              catch (Exception ex)
              {
                // The failed message stays in str, so continue skips WaitOne. The next pass
                // reconnects if needed and resends it.
                Logger.Instance.LogInfo(string.Format("[OUTPIPE] [ERROR] Caught exception while writing pipe UiToMgr: {0}", ex.Message));
                continue;
              }
            }
            else
              Logger.Instance.LogInfo("[OUTPIPE] [ERROR] Not connected to PipeClient");
          }
        }
      }
    }

    /// <summary>
    /// Runs on every SendMessage call and locks on the PostToMgr type. After the first call it only
    /// checks the field. It returns true on every path, so SendMessage always enqueues.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    private static bool OpenConnection_Async()
    {
      // Synchronized, so two first callers at once start only one writer thread.
      if (_namedPipeClientThread == null)
      {
        _namedPipeClientThread = new Thread(new ThreadStart(PostToMgr.NamedPipeClientThread));
        _namedPipeClientThread.SetApartmentState(ApartmentState.STA);
        // Background thread: it does not keep the process alive, and anything still queued when
        // the process exits is not written.
        _namedPipeClientThread.IsBackground = true;
        _namedPipeClientThread.Start();
      }
      return true;
    }

    /// <summary>
    /// Queues the text for the writer thread and returns at once; the text goes out later, once a
    /// connection exists. The returned Exception is null on every path, so failures show only in
    /// the log.
    /// </summary>
    public static Exception SendMessage(string msg)
    {
      Logger.Instance.LogInfo(string.Format("1[OUTPIPE] Queueing message: {0}", msg));
      if (PostToMgr.OpenConnection_Async())
      {
        // Same lock the writer takes for Dequeue, since Queue itself is not thread-safe.
        lock (PostToMgr._clientMessages.SyncRoot)
        {
          PostToMgr._clientMessages.Enqueue(msg);
          Logger.Instance.LogInfo(string.Format("[OUTPIPE] Message queued: {0}", msg));
        }
        // Set comes after the enqueue, so the woken writer finds this message in the queue.
        PostToMgr._clientMessageAvailableEvent.Set();
      }
      return null;
    }

    /// <summary>
    /// Announces closing by sending the UI-handle message with a zero handle and this process's id.
    /// </summary>
    public static void SendUiClosing()
    {
      int id = System.Diagnostics.Process.GetCurrentProcess().Id;
      Logger.Instance.LogInfo(string.Format("[OUTPIPE] SendUiClosing - UI Process Id: 0x{0:x} ({0})", id));
      SendUiHwnd sendH = new SendUiHwnd(IntPtr.Zero, id);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendH));
    }

    /// <summary>
    /// Update check with SoftwareUpdateId.Software; software_id_param stays 0.
    /// </summary>
    public static void SendLDeviceManagerUpdateCheck()
    {
      Logger.Instance.LogInfo("[OUTPIPE] SendLDeviceManagerUpdateCheck");
      SendSoftwareUpdateCheck sendData = new SendSoftwareUpdateCheck(SoftwareUpdateId.Software);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    public static void SendKeepAlive(bool isAlive)
    {
      Logger.Instance.LogInfo("[OUTPIPE] SendKeepAlive");
      // Picks one of two parameterless message classes; only their id differs.
      MessageBase messageBase = !isAlive ? new SendKeepAwakeFalse() : new SendKeepAwakeTrue();
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(messageBase));
    }

    public static void SendPing(int value)
    {
      Logger.Instance.LogInfo("[OUTPIPE] SendPing");
      SendPing sendData = new SendPing(value);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    /// <summary>
    /// The flag ends up in the serialized bootloader property.
    /// </summary>
    public static void SendstartDfuUpdate(bool bootloader)
    {
      Logger.Instance.LogInfo(string.Format("[OUTPIPE] Send Start DFU Update with bootloader:{0}", bootloader));
      SendstartDfuUpdate sendData = new SendstartDfuUpdate(bootloader);
      sendData.bootloader = bootloader;
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    /// <summary>
    /// Sends the monitor name and its rectangle edges; note the parameter order left, right, top,
    /// bottom.
    /// </summary>
    public static void SendPresentationStarted(string monitor, int left, int right, int top, int bottom)
    {
      Logger.Instance.LogInfo("[OUTPIPE] Send Presentation Started");
      PresentationStarted presentationStarted = new PresentationStarted();
      presentationStarted.Monitor = monitor;
      presentationStarted.Left = left;
      presentationStarted.Right = right;
      presentationStarted.Top = top;
      presentationStarted.Bottom = bottom;
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(presentationStarted));
    }

    public static void SendPresentationOver()
    {
      Logger.Instance.LogInfo("[OUTPIPE] Send Presentation Over");
      PresentationOver presentationOver = new PresentationOver();
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(presentationOver));
    }

    public static void SendHapticFeedback(uint intensity)
    {
      Logger.Instance.LogInfo("[OUTPIPE] SendHapticFeedback");
      SendHapticFeedback sendHapticFeedback = new SendHapticFeedback(intensity);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendHapticFeedback));
    }

    public static void SendGetGlobalButtonSwapState()
    {
      Logger.Instance.LogInfo("[OUTPIPE] SendGetGlobalButtonSwapState");
      GenericMessage sendData = new GenericMessage(PipeMessages.LDEVICEMGR_GET_GLOBAL_BUTTON_SWAP_STATE);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    /// <summary>
    /// Encodes the state as a button-click DFU event, then packs that event with the device id and
    /// click into a parameter. Both RawValue encodings go out in SendDFUState.
    /// </summary>
    public static void SendSetDFUState(DFUState dfuState, uint deviceId, ButtonClickEvent buttonClickEvent)
    {
      Logger.Instance.LogInfo(string.Format("[OUTPIPE] SendSetDFUState - DFU State: {0}, Device Id: 0x{1:x4}, Button Click Event: {2}", dfuState, deviceId, buttonClickEvent));
      DFUEvent dfuEvent = new DFUEvent(dfuState, DFUEventType.event_button_click);
      DFUParameter dfuParameter = new DFUParameter(dfuEvent, deviceId, buttonClickEvent);
      SendDFUState sendData = new SendDFUState(dfuEvent.RawValue, dfuParameter.RawValue);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    public static void SendSetGlobalButtonSwapState(GlobalButtonSwapState state)
    {
      Logger.Instance.LogInfo(string.Format("[OUTPIPE] SendSetGlobalButtonSwapState - State: {0}", state));
      SendSetSwap sendData = new SendSetSwap(state);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    public static void SendFullSoftwareUpdateCheck()
    {
      Logger.Instance.LogInfo("[OUTPIPE] SendFullSoftwareUpdateCheck");
      SendSoftwareUpdateCheck sendData = new SendSoftwareUpdateCheck(SoftwareUpdateId.FullSoftware);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    /// <summary>
    /// Serializes before logging so the log shows the exact JSON sent. This uses ExistingPackages
    /// with param 0; the install and skip methods below send the same id with 1 and 2.
    /// </summary>
    public static void SendPendingUpdatesAvailableCheck()
    {
      SendSoftwareUpdateCheck sendData = new SendSoftwareUpdateCheck(SoftwareUpdateId.ExistingPackages);
      string str = Newtonsoft.Json.JsonConvert.SerializeObject(sendData);

      Logger.Instance.LogInfo(string.Format("[OUTPIPE] SendPendingUpdatesAvailableCheck - {0}", str));
      SendMessage(str);
    }

    public static void SendInstallPendingUpdates()
    {
      Logger.Instance.LogInfo("[OUTPIPE] SendInstallPendingUpdates");
      SendSoftwareUpdateCheck sendData = new SendSoftwareUpdateCheck(SoftwareUpdateId.ExistingPackages, 1U);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    public static void SendSkipAvailablePendingUpdates()
    {
      Logger.Instance.LogInfo("[OUTPIPE] SendSkipAvailablePendingUpdates");
      SendSoftwareUpdateCheck sendData = new SendSoftwareUpdateCheck(SoftwareUpdateId.ExistingPackages, 2U);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    public static void SendBatteryStatusQuery(uint deviceId)
    {
      Logger.Instance.LogInfo(string.Format("[OUTPIPE] SendBatteryStatusQuery - Device: 0x{0:x}", deviceId));
      GenericDeviceMessage sendData = new GenericDeviceMessage(PipeMessages.LDEVICEMGR_QUERY_BATTERY_STATUS, deviceId);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    public static void SendDeviceFirmwareVersionQuery(uint deviceId)
    {
      Logger.Instance.LogInfo(string.Format("[OUTPIPE] SendDeviceFirmwareVersionQuery - Device: 0x{0:x}", deviceId));
      GenericDeviceMessage sendData = new GenericDeviceMessage(PipeMessages.LDEVICEMGR_QUERY_FIRMWARE_VERSION, deviceId);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    /// <summary>
    /// Device checks use a separate class that places the device id in software_id_param.
    /// </summary>
    public static void SendDeviceFirmwareUpdateCheck(uint deviceId)
    {
      Logger.Instance.LogInfo(string.Format("[OUTPIPE] SendDeviceFirmwareUpdateCheck - Device: 0x{0:x}", deviceId));
      SendDeviceSoftwareUpdateCheck sendData = new SendDeviceSoftwareUpdateCheck(SoftwareUpdateId.DeviceFirmware, deviceId);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    public static void SendDeviceVideoUpdateCheck(uint deviceId)
    {
      Logger.Instance.LogInfo(string.Format("[OUTPIPE] SendDeviceVideoUpdateCheck - Device: 0x{0:x}", deviceId));
      SendDeviceSoftwareUpdateCheck sendData = new SendDeviceSoftwareUpdateCheck(SoftwareUpdateId.DeviceVideo, deviceId);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    public static void SendEnumerateDevices()
    {
      // Serialized before logging so the log shows the exact JSON sent.
      GenericMessage sendData = new GenericMessage(PipeMessages.LDEVICEMGR_ENUMERATE_DEVICES);
      string str = Newtonsoft.Json.JsonConvert.SerializeObject(sendData);

      Logger.Instance.LogInfo(string.Format("[OUTPIPE] SendEnumerateDevices - {0}", str));
      SendMessage(str);
    }

    public static void SendGlobalSettingsChange()
    {
      Logger.Instance.LogInfo("[OUTPIPE] SendGlobalSettingsChange");
      GenericMessage sendData = new GenericMessage(PipeMessages.LDEVICEMGR_CORE_SETTINGS_UPDATED);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    /// <summary>
    /// Sends the device id under the same message id used by SendGlobalSettingsChange and
    /// SendFeatureSettingsChange; only the payload differs.
    /// </summary>
    public static void SendRestoreDefaults(uint deviceId)
    {
      Logger.Instance.LogInfo(string.Format("[OUTPIPE] SendRestoreDefaults - Device: 0x{0:x}", deviceId));
      GenericDeviceMessage sendData = new GenericDeviceMessage(PipeMessages.LDEVICEMGR_CORE_SETTINGS_UPDATED, deviceId);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    /// <summary>
    /// Returns true on every call; it does not report whether the message reaches the pipe.
    /// featureId and featureHint are widened to uint in the message.
    /// </summary>
    public static bool SendFeatureSettingsChange(uint deviceId, ushort featureId, ushort featureHint, string profId)
    {
      Logger.Instance.LogInfo(string.Format("[OUTPIPE] SendFeatureSettingsChange - Device: 0x{0:x}, Feature: 0x{1:x}, Profile: {2}", deviceId, featureId, profId));
      SendFeatureSettingsChange sendData = new SendFeatureSettingsChange(deviceId, featureId, featureHint, profId);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));

      return true;
    }

    /// <summary>
    /// Overload without a profile: profile_id is left null.
    /// </summary>
    public static bool SendFeatureSettingsChange(uint deviceId, ushort featureId, ushort featureHint)
    {
      return PostToMgr.SendFeatureSettingsChange(deviceId, featureId, featureHint, null);
    }

    public static void SendQueryBluetoothRadioStatus()
    {
      Logger.Instance.LogInfo("[OUTPIPE] SendQueryBluetoothRadioStatus");
      GenericMessage sendData = new GenericMessage(PipeMessages.LDEVICEMGR_QUERY_BLUETOOTH_RADIO_STATUS);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    /// <summary>
    /// Sequence number stamped on each primary enumeration status message.
    /// </summary>
    private static uint _sendPrimaryEnumerationStatusCounter = 0U;

    public static void SendPrimaryEnumerationStatus(PrimaryEnumerationStatus status, bool isEnumerating)
    {
      Logger.Instance.LogInfo(string.Format("[OUTPIPE] SendPrimaryEnumerationStatus - Status: {0} ({1}), IsEnumerating: {2}, Counter: {3}", new object[]
      {
        status,
        (uint) status,
        isEnumerating,
        _sendPrimaryEnumerationStatusCounter
      }));
      // The counter is read before the increment, so the first message carries 0, the second 1,
      // and so on; it is never reset.
      SendPrimaryEnumStatus sendData = new SendPrimaryEnumStatus(status, isEnumerating, _sendPrimaryEnumerationStatusCounter);
      _sendPrimaryEnumerationStatusCounter++;
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    public static void SendReceiverOpenLock(string parentReceiverId)
    {
      Logger.Instance.LogInfo(string.Format("[OUTPIPE] SendReceiverOpenLock - ParentReceiverId: {0}", parentReceiverId));
      SendReceiverOpenLock sendData = new SendReceiverOpenLock(parentReceiverId);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    public static void SendReceiverCloseLock(string parentReceiverId)
    {
      Logger.Instance.LogInfo(string.Format("[OUTPIPE] SendReceiverCloseLock - ParentReceiverId: {0}", parentReceiverId));
      SendReceiverCloseLock sendData = new SendReceiverCloseLock(parentReceiverId);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    public static void SendDpiShiftChanged(uint deviceId)
    {
      Logger.Instance.LogInfo(string.Format("[OUTPIPE] SendDpiShiftChanged - Device: {0:x}", deviceId));
      GenericDeviceMessage sendData = new GenericDeviceMessage(PipeMessages.LDEVICEMGR_DPI_SETTING_CHANGED, deviceId);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    public static void SendGetHostSwitchInfo(uint deviceId)
    {
      Logger.Instance.LogInfo(string.Format("[OUTPIPE] SendGetHostSwitchInfo - Device: {0:x}", deviceId));
      GenericDeviceMessage sendData = new GenericDeviceMessage(PipeMessages.LDEVICEMGR_1814_HOSTSWITCH_GETHOSTINFO, deviceId);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    /// <summary>
    /// The channel travels as the message's host field.
    /// </summary>
    public static void SendClearHostSwitchCookie(uint deviceId, ushort channel)
    {
      Logger.Instance.LogInfo(string.Format("[OUTPIPE] SendClearHostSwitchCookie - Device: {0:x}, Channel: {1}", deviceId, channel));
      SendHostSwitchClear sendData = new SendHostSwitchClear(deviceId, channel);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    public static void SendQuerySoftwareCrosslinkDevices()
    {
      Logger.Instance.LogInfo("[OUTPIPE] SendQuerySoftwareCrosslinkDevices");
      GenericMessage sendData = new GenericMessage(PipeMessages.LDEVICEMGR_QUERY_SOFTWARE_CROSSLINK_DEVICES);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    public static void SendGet1815HostInfo(uint deviceId)
    {
      Logger.Instance.LogInfo(string.Format("[OUTPIPE] SendGet1815HostInfo - Device: {0:x}", deviceId));
      GenericDeviceMessage sendData = new GenericDeviceMessage(PipeMessages.LDEVICEMGR_1815_HOSTSINFOS_GETHOSTINFOS, deviceId);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    public static void SendGet4531HostInfo(uint deviceId)
    {
      Logger.Instance.LogInfo(string.Format("[OUTPIPE] SendGet4531HostInfo - Device: {0:x}", deviceId));
      GenericDeviceMessage sendData = new GenericDeviceMessage(PipeMessages.LDEVICEMGR_4531_MULTIPLATFORM_GET_PLATFORM_INFO, deviceId);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    public static void SendAppTableSettingsChange(string profId, uint devId)
    {
      Logger.Instance.LogInfo(string.Format("[OUTPIPE] SendAppTableSettingsChange - Device: 0x{0:x}, Profile: {1}", devId, profId));
      SendAppTableSettingsChange sendData = new SendAppTableSettingsChange(profId, devId);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    /// <summary>
    /// Overload with no device: device_id is sent as 0.
    /// </summary>
    public static void SendAppTableSettingsChange(string profId)
    {
      PostToMgr.SendAppTableSettingsChange(profId, 0U);
    }

    public static void SendOnBoardingClosingState(string State)
    {
      Logger.Instance.LogInfo(string.Format("[OUTPIPE] SendOnBoardingClosingState - State: {0}", State));
      SendOnBoardingState sendData = new SendOnBoardingState(State);
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(sendData));
    }

    /// <summary>
    /// A bare MessageBase, so the JSON holds only the base fields.
    /// </summary>
    public static void SendShowUI()
    {
      Logger.Instance.LogInfo("[OUTPIPE] SendShowUI");
      MessageBase messageBase = new MessageBase();
      // The id is set directly here, with no dedicated message class.
      messageBase.id = (uint) PipeMessages.LDEVICEMGR_SHOW_UI;
      SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(messageBase));
    }
  }
}
