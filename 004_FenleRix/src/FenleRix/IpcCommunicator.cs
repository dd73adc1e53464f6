/*
 * Connects the UI to a separate manager process over a named pipe. Construction picks a pipe name
 * for the current Windows session, starts TaihoCore, and opens a pipe server bound to this
 * instance. Outgoing requests (the Send*, UpdateSettings, StartPairing and CloseLock methods) go
 * straight to static PostToMgr methods. Incoming Notify* calls from the pipe service are re-raised
 * as .NET events, most with a null sender. ActivePipe is static, so the pipe that Dispose and
 * StopPipeService close is whichever pipe the last constructed instance chose.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using FenleRix.IPC;
using FenleRix.IPC.Message;
using FenleRix.IPC.Types;
using FenleRix.Util;

namespace FenleRix
{
    public class IpcCommunicator : IDisposable
    {
        /// <summary>
        /// Shared by every instance. The constructor assigns it, and StopPipeService reads it, so a
        /// second instance redirects the first one's stop call to the second pipe.
        /// </summary>
        public static string ActivePipe { get; set; }
	    private static nint _hookID = IntPtr.Zero;
	    private static bool _isWinKeyDown = false;
	    /// <summary>
	    /// The name ends with the current process's session id, so each logged-on session gets its
	    /// own pipe. The value is computed once, when the type initializes.
	    /// </summary>
	    private static string PipeName = "PresenterIPC{53634aa4-90bd-9cf0-aabf-d1a70699abed-" + Process.GetCurrentProcess().SessionId + "}";
	    /// <summary>
	    /// Used instead of PipeName when the constructor gets isOnboarding true, and it has the
	    /// same session-id suffix.
	    /// </summary>
	    private static string PipeNameOnboarding = "OnboardingIPC{53634aa4-90bd-9cf0-aabf-d1a70699abed-" + Process.GetCurrentProcess().SessionId + "}";
	    private const string MUTEX_NAME = "PresenterIPC";
	    private Mutex _appMutex;
	    private bool _hasMutex = false;
	    /// <summary>
	    /// Set before CreatePipeServer runs and cleared if it throws, so Dispose only tries to stop
	    /// a server whose creation did not fail.
	    /// </summary>
	    private bool _isPipeServiceActive = false;
	    private bool _featureCursorStarted = false;
	    private BackgroundWorker cursorWorker;

		public event EventHandler EnumerationStarted;
        public event EventHandler EnumerationFinished;
        public event EventHandler<TaltaRel.DeviceArrivedEventArgs> ReceiverArrived;
        public event EventHandler<TaltaRel.DeviceDepartedEventArgs> ReceiverDeparted;
        public event EventHandler<TaltaRel.DeviceArrivedEventArgs> PresenterArrived;
        public event EventHandler<TaltaRel.DeviceDepartedEventArgs> PresenterDeparted;
        public event EventHandler<TaltaRel.ConnectivityStatusChangedEventArgs> ConnectivityStatusChanged;
        public event EventHandler<TaltaRel.BatteryStatusChangedEventArgs> BatteryStatusChanged;
        public event EventHandler<TaltaRel.BatteryStatusChangedEventArgs> BatteryStatusCriticalChanged;
        public event EventHandler<TaltaRel.NotifyFeatureEventArgs> Feature;
        public event EventHandler<TaltaRel.PingEventArgs> Ping;
        public event EventHandler<TaltaRel.DFUArrivedArgs> DFUArrived;
        public event EventHandler DFUStarted;
        public event EventHandler DFUUpToDate;
        public event EventHandler<TaltaRel.DFUProgressChangedArgs> DFUProgressChanged;
        public event EventHandler<TaltaRel.DFUStatusArgs> DFUStatus;
        public event EventHandler<TaltaRel.DFUErrorArgs> DFUError;
        public event EventHandler<TaltaRel.BluetoothRadioStatusEventArgs> BluetoothRadioStatus;
        public event EventHandler<TaltaRel.ReceiverOpenLockErrorEventArgs> OpenLockFailed;
        public event EventHandler<TaltaRel.FirmwareVersionChangedEventArgs> FirmwareInfoReceived;
        public event EventHandler SoftwareUpdateReceived;
        public event EventHandler<TaltaRel.ReceiverOpenLockErrorEventArgs> OpenLockOpen;
        public event EventHandler<TaltaRel.ReceiverOpenLockErrorEventArgs> OpenLockClosed;
	    public event EventHandler ShowUI;

	    /// <summary>
	    /// ActivePipe must be assigned before StartPipeService, because CreatePipeServer receives
	    /// it as the pipe to serve.
	    /// </summary>
	    public IpcCommunicator(bool isOnboarding = false)
	    {
	    	ActivePipe = isOnboarding ? PipeNameOnboarding : PipeName;

	    	FenleRix.IPC.TaihoCore.StartTaihoCore();

	    	StartPipeService(isOnboarding);
        }

	    /// <summary>
	    /// Releases the mutex only when both the flag and the object are set, then stops the pipe
	    /// server only if starting it succeeded.
	    /// </summary>
	    public void Dispose()
	    {
	    	Logger.Instance.LogInfo("App_Exit() called, releasing mutex");

	        if (_hasMutex && this._appMutex != null)
		    {
	            this._appMutex.ReleaseMutex();
	        }

	        if (this._isPipeServiceActive)
		    {
	            StopPipeService();
	        }
	    }

	    /// <summary>
	    /// Any exception from creating the server is logged and swallowed, so the constructor still
	    /// completes, and the instance then simply receives no notifications.
	    /// </summary>
	    private void StartPipeService(bool isOnboarding)
	    {
	    	try
	    	{
		    	this._isPipeServiceActive = true;
		    	NamedPipeMgrToUiService.CreatePipeServer(ActivePipe, this);
		    }
		    catch (Exception e)
		    {
		    	Logger.Instance.LogError($"IpcCommunicator StartPipeService() exception: {e.Message}");
		    	this._isPipeServiceActive = false;
		    }
	    }

	    /// <summary>
	    /// Static, so it closes the pipe currently named by ActivePipe rather than one tied to a
	    /// particular instance.
	    /// </summary>
	    public static void StopPipeService()
	    {
	    	NamedPipeMgrToUiService.StopPipeServer(ActivePipe);
	    }

	    //***************************************************
		// Methods called from PresenterManager
		//***************************************************

       	public void UpdateSettings(uint deviceId, ushort featureId, ushort hint)
       	{
       		// Passes the three values through unchanged; the manager interprets featureId and
       		// hint.
       		PostToMgr.SendFeatureSettingsChange(deviceId, featureId, hint);       
       	}
       
       	public void SendLDeviceManagerUpdateCheck()
       	{
       		PostToMgr.SendLDeviceManagerUpdateCheck();
       	}

       
       	public void SendKeepAlive(bool isAlive)
       	{
       	    PostToMgr.SendKeepAlive(isAlive);
       	}
       
	    public void SendPing(int ping)
       	{
       	    PostToMgr.SendPing(ping);
       	}

       	public void SendstartDfuUpdate(bool bootloader)
       	{
       		PostToMgr.SendstartDfuUpdate(bootloader);
       	}
       
       	public void SendPresentationStarted(string monitor, int left, int right, int top, int bottom)
       	{
       		PostToMgr.SendPresentationStarted(monitor, left, right, top, bottom);
       	}
       
       	public void SendPresentationOver()
       	{
       		PostToMgr.SendPresentationOver();
       	}

        /// <summary>
        /// Static, unlike the other senders, so it can be called without an IpcCommunicator
        /// instance.
        /// </summary>
        public static void SendHapticFeedback(uint intensity)
        {
            PostToMgr.SendHapticFeedback(intensity);
        }

       	public void StartPairing(string id)
       	{
            // The open-lock request is sent with an empty string as its argument.
            PostToMgr.SendReceiverOpenLock("");
       	}

        public void CloseLock(string id)
        {
            PostToMgr.SendReceiverCloseLock("");
        }
       
       	public void EnumerateDevices()
       	{
       		PostToMgr.SendEnumerateDevices();
       	}
       
       	public void SendDeviceFirmwareUpdateCheck(uint deviceId)
       	{
       		PostToMgr.SendDeviceFirmwareUpdateCheck(deviceId);
       	}

	    //***************************************************
		// methods called from PipeService
		//***************************************************

	    public void NotifyDeviceArrived(TaltaRel.DeviceArrivedEventArgs arrArgs)
	    {
            Logger.Instance.LogDebug(string.Format("NotifyDeviceArrived: With Conntectivity Type: {0}, Connectivity Status: {1}, BatteryStatus: {2}, ChargeLevel: {3} for Device with Slot# {4}",
                arrArgs.ConnectivityType, arrArgs.ConnectivityStatus, arrArgs.BatteryStatus, arrArgs.ChargeLevel, arrArgs.SlotNumber));
            // A receiver is routed only when its DeviceId equals 50494u; any other receiver fails
            // both branches and raises nothing. Arrival handlers get a null sender.
            if (arrArgs != null && arrArgs.DeviceType == DeviceType.Receiver && arrArgs.DeviceId == 50494u && this.ReceiverArrived != null)
            {
                this.ReceiverArrived.Invoke(null, arrArgs);
            }
            else if (arrArgs != null && arrArgs.DeviceType == DeviceType.Presenter && this.PresenterArrived != null)
            {
                this.PresenterArrived.Invoke(null, arrArgs);
	            // Analytics records the arrival only for a positive charge level; a report of 0 is
	            // skipped. The firmware version query below is sent for every routed presenter,
	            // after the handlers have run.
	            if (arrArgs.ChargeLevel > 0)
	            {
		            UIToAnalytics.UIToAnalytics.Device_Arrival(arrArgs.ConnectivityType.ToString(), arrArgs.PairingType.ToString(), (int)arrArgs.ChargeLevel, arrArgs.BatteryStatus.ToString());
	            }
                PostToMgr.SendDeviceFirmwareVersionQuery(arrArgs.DeviceId);
            }
		}

	    public void NotifyDeviceDeparted(TaltaRel.DeviceDepartedEventArgs arrArgs)
	    {
            // Uses the same routing as arrival, but here the branch is taken even with no
            // subscribers, and ?. makes the raise a no-op.
            if (arrArgs != null && arrArgs.DeviceType == DeviceType.Receiver && arrArgs.DeviceId == 50494u)
            {
                this.ReceiverDeparted?.Invoke(null, arrArgs);
            }
            else if (arrArgs != null && arrArgs.DeviceType == DeviceType.Presenter)
            {
                this.PresenterDeparted?.Invoke(null, arrArgs);
            }
        }
       
       	public void NotifyEnumerationStarted()
       	{
       		this.EnumerationStarted?.Invoke(null, null);
       	}
       
       	public void NotifyEnumerationFinished()
       	{
			// The manager is told that primary enumeration completed before the UI's
			// EnumerationFinished handlers run.
			PostToMgr.SendPrimaryEnumerationStatus(PrimaryEnumerationStatus.Completed, false);
       		this.EnumerationFinished?.Invoke(null, null);
       	}

	    public void NotifyConnectivityStatusChanged(TaltaRel.ConnectivityStatusChangedEventArgs connArgs)
		{
		   this.ConnectivityStatusChanged?.Invoke(null, connArgs);
		}

       	public void NotifyPing(int ping)
       	{
       		// Wraps the raw int in a new PingEventArgs for each notification.
       		this.Ping?.Invoke(null, new TaltaRel.PingEventArgs { Ping = ping });
       	}
		
       	public void NotifyDFUArrived()
       	{
       		this.DFUArrived?.Invoke(null, new TaltaRel.DFUArrivedArgs());
       	}
		
     	public void NotifyDFUStarted()
     	{
     		// Unlike most notifications here, this passes the instance as sender and null event
     		// args.
     		this.DFUStarted?.Invoke(this, null);
     	}
     	
     	public void NotifyDFUUpToDate()
     	{
     		this.DFUUpToDate?.Invoke(this, null);
     	}
     		
     	public void NotifyDFUProgressChanged(TaltaRel.DFUProgressChangedArgs progressChangedArgs)
     	{
     		this.DFUProgressChanged?.Invoke(null, progressChangedArgs);
     	}
     	
     	public void NotifyDFUStatus(TaltaRel.DFUStatusArgs statusArgs)
     	{
     		this.DFUStatus?.Invoke(null, statusArgs);
     	}
     	
     	public void NotifyDFUError(TaltaRel.DFUErrorArgs dFUErrorArgs)
     	{
     		this.DFUError?.Invoke(null, dFUErrorArgs);
     	}
		
		public void NotifyFeature(TaltaRel.NotifyFeatureEventArgs notifyFeatureEventArgs)
       	{
            // The keystroke is sent to analytics only when a Feature handler is attached, and it
            // is sent before the handlers run.
            if (this.Feature != null)
            {
                UIToAnalytics.UIToAnalytics.KeystrokeEvent(notifyFeatureEventArgs.ControlId, notifyFeatureEventArgs.IsStart);
                this.Feature.Invoke(null, notifyFeatureEventArgs);
            }
       	}

     	public void NotifyBatteryStatusChanged(TaltaRel.BatteryStatusChangedEventArgs battArgs)
     	{
     		this.BatteryStatusChanged?.Invoke(null, battArgs);
     	}
     	public void NotifyBatteryStatusCriticalChanged(TaltaRel.BatteryStatusChangedEventArgs battArgs)
     	{
     		this.BatteryStatusCriticalChanged?.Invoke(null, battArgs);
     	}
       	
        /// <summary>
        /// Sends a query for the Bluetooth radio status to the manager.
        /// </summary>
       	public void SendQueryBluetoothRadioStatus()
       	{
       		PostToMgr.SendQueryBluetoothRadioStatus();
       	}
		
		/// <summary>
		/// Raises the Bluetooth radio status event.
		/// </summary>
		public void NotifyBluetoothRadioStatus(TaltaRel.BluetoothRadioStatusEventArgs args)
		{
			// The sender is this instance, whereas connectivity and battery notifications pass
			// null.
			this.BluetoothRadioStatus?.Invoke(this, args);
		}

		public void SendQueryBatteryStatus(uint deviceId)
		{
       		// Asks the manager for the given device's battery state; the reply is expected to come
       		// back through NotifyBatteryStatusChanged.
       		PostToMgr.SendBatteryStatusQuery(deviceId);
		}
       	
       	//***************************************************
		// Open Lock notifications sent from pipe service, called with different args
		//***************************************************
	    public void NotifyOpenLockChanged(TaltaRel.ReceiverOpenLockErrorEventArgs lockArgs)
        {
            // Errors in this list go to OpenLockFailed. Any error not listed here and not NoError
            // raises nothing.
            if (lockArgs.Error == OpenLockError.ConnectionSequenceTimeout ||
                lockArgs.Error == OpenLockError.DeviceOutOfOTPMemory ||
                lockArgs.Error == OpenLockError.ReceiverOutOfOTPMemory ||
                lockArgs.Error == OpenLockError.Timeout ||
                lockArgs.Error == OpenLockError.TooManyDevices ||
                lockArgs.Error == OpenLockError.UnsupportedDevice ||
                lockArgs.Error == OpenLockError.TooManyDevices)
            {
                RaiseOpenLockError(lockArgs);
            }
            else if (lockArgs.Error == OpenLockError.NoError)
            {
                // With NoError, only the Open and Closed states raise an event; any other state is
                // ignored.
                switch (lockArgs.State)
                {
                    case OpenLockState.Open:
                        this.OpenLockOpen?.Invoke(this, lockArgs);
                        break;
                    case OpenLockState.Closed:
                        this.OpenLockClosed?.Invoke(this, lockArgs);
                        break;
                    default:
                        break;
                }
            }
        }

       	/// <summary>
       	/// Forwards the whole event args, so subscribers can read Error to tell the listed failure
       	/// kinds apart.
       	/// </summary>
       	private void RaiseOpenLockError(TaltaRel.ReceiverOpenLockErrorEventArgs error)
       	{
       	    this.OpenLockFailed?.Invoke(this,error);
       	}
		
		public void NotifyFirmware(TaltaRel.FirmwareVersionChangedEventArgs fwArgs)
		{
			this.FirmwareInfoReceived?.Invoke(this, fwArgs);
		}
       	
       	public void NotifySoftwareUpdate()
       	{
       		// No payload is forwarded; subscribers only learn that a software update notice
       		// arrived.
       		this.SoftwareUpdateReceived?.Invoke(this, null);
       	}

		#region For Onboarding

		public void ReportOnBoardingClosure(string State)
		{
			// The state string is passed to the manager as-is, with no validation here.
			PostToMgr.SendOnBoardingClosingState(State);
		}

		public void NotifyShowUI()
		{
			// Raised with this instance as sender and null args when the pipe service asks for the
			// UI to be shown.
			this.ShowUI?.Invoke(this, null);
		}

		#endregion
    }
}
