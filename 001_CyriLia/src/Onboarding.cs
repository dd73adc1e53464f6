/*
 * Runs a first-run tour for a presenter device as a state machine whose current step receives
 * every device event. Construction seeds default settings files into a shared Devices folder,
 * opens an IPC channel, builds one object per step and subscribes to device events. Start listens
 * for a machine-wide shutdown signal, backs up the user's device XML, enters Splash and asks the
 * IPC peer to enumerate devices. Arrivals, departures, battery, connectivity and button
 * notifications update a slot-keyed device dictionary and are passed to the current step. SetState
 * runs exit and entry hooks and notifies listeners, and RestoreSettings puts the backed-up XML
 * back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Calbelia;
using FenleRix;
using FenleRix.IPC.Types;
using FenleRix.Util;
using TaltaRel;
using UIToAnalytics;
using Utils;

namespace CyriLia
{
    internal class Onboarding : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Resolved once at type initialization; PreservePresenterSettings reads the default
        /// userSettings.json and model XML from here.
        /// </summary>
        private static string installedAppFolder = SpecialFolder.GetFolderPath(SpecialFolder.SpecialFolderId.DevicesLocation);
        /// <summary>
        /// Root of the per-user copies, which live under devices\&lt;model id&gt;\ below this
        /// folder.
        /// </summary>
        private static string userPath = SpecialFolder.GetFolderPath(SpecialFolder.SpecialFolderId.AppUserSettings);
        /// <summary>
        /// Raw control ids from feature notifications. _ipc_Feature casts e.ControlId straight to
        /// this enum, so an id not listed here still casts and simply matches no case.
        /// </summary>
        private enum ControlId
        {
            LeftClick = 0x50,
            Cursor = 0xd8,
            RightArrow = 0xd9,
            CustomHightlight = 0xda,
            LeftArrow = 0xdb,
            FocusScreen = 0xdc,
        }



        /// <summary>
        /// Seeds the shared Devices folder, two levels above DevicesLocation, from the defaults in
        /// DevicesLocation. If any of the three targets is missing, all three are copied with
        /// overwrite, so a partial set is fully replaced. For example, if only userSettings.json is
        /// already there, the model XML and options XML are copied and userSettings.json is
        /// overwritten too. The inner catch logs copy failures and the outer one logs failures
        /// while building paths; neither rethrows.
        /// </summary>
        public void SetDeviceSettings()
        {
            try
            {
                string userSettings = Path.Combine(SpecialFolder.GetFolderPath(SpecialFolder.SpecialFolderId.DevicesLocation), "userSettings.json");
                string deviceSettings = Path.Combine(SpecialFolder.GetFolderPath(SpecialFolder.SpecialFolderId.DevicesLocation), string.Format("{0}.xml", Constants.BosphorusModelId));
                string optionsSettings = Path.Combine(SpecialFolder.GetFolderPath(SpecialFolder.SpecialFolderId.DevicesLocation), string.Format("{0}.xml", Constants.GlobalOptionsSettingsFileName));

                // Build product device settings path
                string productDeviceUserSettings = Path.Combine(SpecialFolder.GetFolderPath(SpecialFolder.SpecialFolderId.DevicesLocation), string.Format("..\\..\\Devices\\{0}\\userSettings.json", Constants.BosphorusModelId));
                // Only the model XML and userSettings.json go into the per-model subfolder.
                string productDeviceSettings = Path.Combine(SpecialFolder.GetFolderPath(SpecialFolder.SpecialFolderId.DevicesLocation), string.Format("..\\..\\Devices\\{0}\\{0}.xml", Constants.BosphorusModelId));
                // The options XML goes into the Devices folder itself, one level above the model
                // subfolder.
                string productDeviceOptionsSettings = Path.Combine(SpecialFolder.GetFolderPath(SpecialFolder.SpecialFolderId.DevicesLocation), string.Format("..\\..\\Devices\\{0}.xml", Constants.GlobalOptionsSettingsFileName));

                // check if product device settings exists
                if ((!File.Exists(productDeviceSettings)) || (!File.Exists(productDeviceUserSettings)) || !File.Exists(productDeviceOptionsSettings))
                {
                    try
                    {
                        Logger.Instance.LogInfo(string.Format("GetDeviceSettings() - Begin copying files to program data folder."));

                        // copy user and device configuration into the product device folder
                        Directory.CreateDirectory(Path.GetDirectoryName(productDeviceSettings));
                        // CreateDirectory above also creates the parent Devices folder, so this
                        // copy and the options copy have a directory to land in.
                        File.Copy(userSettings, productDeviceUserSettings, true);
                        File.Copy(deviceSettings, productDeviceSettings, true);
                        File.Copy(optionsSettings, productDeviceOptionsSettings, true);
                        Logger.Instance.LogInfo(string.Format("GetDeviceSettings() - Finish copying files to program data folder."));
                    }
                    catch (Exception e)
                    {
                        Logger.Instance.LogError(string.Format("GetDeviceSettings() - Exception copying files to program data folder : {0}", e.Message));
                        Logger.Instance.LogException(e);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Instance.LogError(string.Format("GetDeviceSettings() - Exception : {0}", e.Message));
                Logger.Instance.LogException(e);
            }
        }


        DeviceColor _deviceColor;
        ConnectionType _deviceConnectionType = ConnectionType.Unknown;
        OnboardingState _state;
        /// <summary>
        /// Keyed by slot number and holding both receivers and presenters. A second arrival on the
        /// same slot replaces the earlier entry.
        /// </summary>
        private readonly Dictionary<string, DeviceArrivedEventArgs> _devices = new Dictionary<string, DeviceArrivedEventArgs>();
        /// <summary>
        /// Created in the constructor and disposed in Dispose; every device query and settings
        /// update goes through it.
        /// </summary>
        private readonly IpcCommunicator _ipc;

        /// <summary>
        /// The order matters. The files are seeded before the IPC channel opens, and the step
        /// objects exist before the handlers are hooked up. SubscribeIPC also fills the Bluetooth
        /// properties. _state stays null until Start or SetState is called.
        /// </summary>
        public Onboarding()
        {
            SetDeviceSettings();

            _ipc = new IpcCommunicator(true);

            BuildStates();
            SubscribeIPC();
            ChargingAttemptCount = 0;
        }

        /// <summary>
        /// Unhook events and dispose any reference
        /// </summary>
        public void Dispose()
        {
            // MvvmLight's Cleanup runs before the IPC channel is released.
            this.Cleanup();
            _ipc.Dispose();
        }

        public event EventHandler DeviceColorChanged;
        public event EventHandler DeviceConnectionTypeChanged;
        /// <summary>
        /// Raised by SetState with the previous step and the new step.
        /// </summary>
        public event OnboardingStateChangedHandler StateChanged;
        public event OnboardingErrorHandler Error;
        public event EventHandler BringToFrontEvent;
        public event EventHandler StartSecondsCountdownEvent;
        /// <summary>
        /// Each step property holds the single instance created in BuildStates. SetState compares
        /// steps by reference, so callers must pass these instances rather than new ones.
        /// </summary>
        public OnboardingState Splash { get; private set; }
        public OnboardingState Introducing { get; private set; }
        public OnboardingState Charge { get; private set; }
        public OnboardingState Charging { get; private set; }
        public OnboardingState Charged { get; private set; }
        public OnboardingState Pulsing { get; private set; }
        public OnboardingState PlugReceiver { get; private set; }
        public OnboardingState Connect { get; private set; }
        public OnboardingState Connected { get; private set; }
        public OnboardingState TurnOnBluetooth { get; private set; }
        public OnboardingState HoldButtons { get; private set; }
        public OnboardingState StartTour { get; private set; }
        public OnboardingState NextSlide { get; private set; }
        public OnboardingState PreviousSlide { get; private set; }
        public OnboardingState Cursor { get; private set; }
        public OnboardingState Link { get; private set; }
        public OnboardingState PresentationStart { get; private set; }
        public OnboardingState Presentation { get; private set; }
        public OnboardingState GotBasics { get; private set; }

        /// <summary>
        /// Changed only through SetState.
        /// </summary>
        public OnboardingState State
        {
            get { return _state; }
        }

        /// <summary>
        /// The setter raises DeviceColorChanged on every assignment, even when the value does not
        /// change.
        /// </summary>
        public DeviceColor DeviceColor
        {
            get { return _deviceColor; }
            private set
            {
                _deviceColor = value;
                if (DeviceColorChanged != null)
                    DeviceColorChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// As with DeviceColor, every assignment raises the change event, whether or not the value
        /// differs.
        /// </summary>
        public ConnectionType DeviceConnectionType
        {
            get { return _deviceConnectionType; }
            private set
            {
                _deviceConnectionType = value;
                if (DeviceConnectionTypeChanged != null)
                    DeviceConnectionTypeChanged(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Opens, or creates, a named manual-reset event in the Global namespace. It adds an access
        /// rule granting the world SID full control, so processes running under other accounts or
        /// sessions can open and set it. A one-shot thread-pool wait with no timeout then calls the
        /// callback when the event is set. createdNew only records whether this process created the
        /// event; it is logged and nothing else.
        /// </summary>
        private void RegisterGlobalShutdownEvent()
        {
            //wait global shutdown signal from the manager process
            Logger.Instance.LogInfo("entered register global shutdown event");
            string globalEventName = "Global\\LPresenterManagerGlobal-{823931F7-452F-4644-8F71-5E1234403424}";
            Logger.Instance.LogInfo(string.Format("RegisterGlobalShutdownEvent() - Global Shutdown event key: {0}", globalEventName));

            bool createdNew;
            EventWaitHandleSecurity eventWaitHandleSecurity = new EventWaitHandleSecurity();
            Logger.Instance.LogInfo(string.Format("RegisterGlobalShutdownEvent() - Obtained EventWaitHandleSecurity: {0}", eventWaitHandleSecurity.ToString()));

            IdentityReference everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            eventWaitHandleSecurity.AddAccessRule(new EventWaitHandleAccessRule(everyone, EventWaitHandleRights.FullControl, AccessControlType.Allow));
            Logger.Instance.LogInfo("RegisterGlobalShutdownEvent() - Added EventWaitHandleAccessRule for Everyone");

            // The initial state is unsignaled, so nothing fires until another process sets the
            // event.
            var globalEvent = new EventWaitHandle(false, EventResetMode.ManualReset, globalEventName, out createdNew, eventWaitHandleSecurity);
            Logger.Instance.LogInfo(string.Format("RegisterGlobalShutdownEvent() - EventWaitHandle result (createdNew={0}): {1}", createdNew, globalEvent.ToString()));

            // Wait for Global Shutdown event callback
            System.Threading.ThreadPool.RegisterWaitForSingleObject(globalEvent,
                                                                    RegisterGlobalShutdownEvent_Callback,
                                                                    null,
                                                                    Timeout.Infinite,
                                                                    true);

            Logger.Instance.LogInfo("RegisterGlobalShutdownEvent() - Registered threadpool wait handle callback (done)");

            Logger.Instance.LogInfo("ended register global shutdown event" + Environment.NewLine);
        }

        /// <summary>
        /// Reports the last step's ToString to analytics. It does nothing if no step was ever set,
        /// for example before Start.
        /// </summary>
        public void OnboardingClosing()
        {
            //Analytics - hit the close event, with the last state that the onboarding were
            if (State != null)
            {
                Logger.Instance.LogInfo(string.Format("[Analytics] Onboarding closed. Last state was {0}", State.ToString()));
                UIToAnalytics.UIToAnalytics.Onboarding_Closed(State.ToString());
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Environment.Exit ends the process at once, without going
        /// through Dispose or RestoreSettings.
        /// </summary>
        private void RegisterGlobalShutdownEvent_Callback(Object state, bool timedOut)
        {
            Logger.Instance.LogInfo("entered global shutdown event");
            Logger.Instance.LogInfo("before exit to global shutdown event");
            Environment.Exit(0);
        }

        /// <summary>
        /// Queues its work on the UI dispatcher and returns immediately. The queued work reads the
        /// per-user model XML and rewrites the params of two tasks: the highlight task gets
        /// diameter 50 and isactive "vignette", and the task whose id is '0xb9' gets isactive
        /// "true" and mode 3. It then saves the document reformatted. Errors are logged by message
        /// only.
        /// </summary>
        public void SaveSettingsLocally()
        {
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    Logger.Instance.LogInfo(string.Format("Starting to save settings files."));
                    string xmlPathName = string.Format("{0}\\devices\\{1}\\{1}.xml", userPath, Constants.BosphorusModelId);
                    string vignetteParam = "vignette";

                    string xml = File.ReadAllText(xmlPathName);
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(xml);

                    // Set settings
                    var node = doc.SelectSingleNode("//task[@class='highlight']/params");
                    // RemoveAll drops every existing attribute, so after this the node carries
                    // only the two attributes appended below.
                    node.Attributes.RemoveAll();

                    var activeAttribute = doc.CreateAttribute("isactive");
                    activeAttribute.Value = vignetteParam;

                    var diameterAttribute = doc.CreateAttribute("diameter");
                    diameterAttribute.Value = 50.ToString();

                    node.Attributes.Append(diameterAttribute);
                    node.Attributes.Append(activeAttribute);

                    node = doc.SelectSingleNode("//task[@id='0xb9']/params");
                    // Any other attributes on this node are lost in the same way; only isactive
                    // and mode remain.
                    node.Attributes.RemoveAll();

                    var activeLightAttribute = doc.CreateAttribute("isactive");
                    activeLightAttribute.Value = "true";

                    var modeAttribute = doc.CreateAttribute("mode");
                    modeAttribute.Value = 3.ToString();

                    node.Attributes.Append(activeLightAttribute);
                    node.Attributes.Append(modeAttribute);

                    // Round-tripping through XDocument indents the output. XDocument.ToString
                    // leaves out the XML declaration, so the saved file has none.
                    xml = XDocument.Parse(doc.OuterXml).ToString();

                    // Save the file
                    var pathOff = string.Format("{0}\\devices\\{1}\\{1}.xml", userPath, Constants.BosphorusModelId);
                    Directory.CreateDirectory(Path.GetDirectoryName(pathOff));
                    // The file is deleted first because FileMode.OpenOrCreate does not truncate.
                    // Without the delete, a shorter document would leave the old file's trailing
                    // bytes behind.
                    File.Delete(pathOff);

                    using (var fs = File.Open(pathOff, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                    {
                        // Disposing the writer also closes fs, so the using block's own dispose
                        // finds the stream already closed.
                        var writer = new StreamWriter(fs);
                        writer.Write(xml);
                        writer.Flush();
                        writer.Dispose();
                    }
                    Logger.Instance.LogInfo(string.Format("Finished to save settings files."));

                }
                catch (Exception ex)
                {
                    Logger.Instance.LogError(ex.Message);
                }
            }));
        }

        /// <summary>
        /// Works with three locations: the per-user folder, the installed defaults in
        /// DevicesLocation, and the shared Devices folder. If the per-user XML is missing, the
        /// defaults are copied into both the per-user and the shared folders. Unless a backup named
        /// &lt;xml&gt;_ already exists, the current per-user XML is then renamed to that backup and
        /// replaced with a fresh default copy, so the tour runs on default settings. Finally, two
        /// settings updates go to the default presenter. Any exception is logged and skips the
        /// remaining steps.
        /// </summary>
        public void PreservePresenterSettings()
        {
            try
            {
                string userFilePathUserSettings = string.Format("{0}\\devices\\{1}\\userSettings.json", userPath, Constants.BosphorusModelId);
                string userFilePathOdometer = string.Format("{0}\\devices\\{1}\\{1}.xml", userPath, Constants.BosphorusModelId);

                string cfgFilePathUserSettings = Path.Combine(installedAppFolder, "userSettings.json");
                string cfgFilePathOdometer = Path.Combine(installedAppFolder, string.Format("{0}.xml", Constants.BosphorusModelId));

                string pdFilePathUserSettings = Path.Combine(installedAppFolder, string.Format("..\\..\\Devices\\{0}\\userSettings.json", Constants.BosphorusModelId));
                string pdFilePathOdometer = Path.Combine(installedAppFolder, string.Format("..\\..\\Devices\\{0}\\{0}.xml", Constants.BosphorusModelId));

                // Duplicate current device settings
                // User odometer file
                if (!File.Exists(userFilePathOdometer))
                {
                    Directory.CreateDirectory(System.IO.Path.GetDirectoryName(userFilePathUserSettings));
                    Directory.CreateDirectory(System.IO.Path.GetDirectoryName(pdFilePathOdometer));

                    // File.Copy without overwrite throws if a target already exists, which ends
                    // the method through the catch before the backup step.
                    File.Copy(cfgFilePathUserSettings, userFilePathUserSettings);
                    File.Copy(cfgFilePathOdometer, userFilePathOdometer);

                    File.Copy(cfgFilePathUserSettings, pdFilePathUserSettings);
                    File.Copy(cfgFilePathOdometer, pdFilePathOdometer);
                }

                // Preserve original settings
                if (!File.Exists(userFilePathOdometer + "_"))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(userFilePathOdometer));

                    File.Delete(userFilePathOdometer + "_");
                    // RestoreSettings looks for exactly this "_" suffix to find the backup.
                    File.Move(userFilePathOdometer, userFilePathOdometer + "_");

                    // On a first run, the per-user XML was just copied from the defaults, so both
                    // the backup and the working file end up as default copies.
                    File.Copy(cfgFilePathOdometer, userFilePathOdometer);
                }

                // Set device config for tour
                if (DefaultPresenter != null)
                {
                    // DefaultPresenter is set by the most recent PresenterArrived. Before any
                    // presenter arrives it is null, and these updates are skipped.
                    _ipc.UpdateSettings(DefaultPresenter.DeviceId, 0x1B04, 0xB1);
                    _ipc.UpdateSettings(DefaultPresenter.DeviceId, 0x2205, 0xB1);
                }

            }
            catch (Exception e)
            {
                Logger.Instance.LogException(e);
            }

        }
        /// <summary>
        /// Swaps the backup back in, but only when both the working XML and its "_" backup exist.
        /// The backup is gone afterwards, so the next PreservePresenterSettings takes a new one.
        /// The device update below sits outside the try block, so it is still sent when the file
        /// restore throws.
        /// </summary>
        public void RestoreSettings()
        {
            try
            {
                // Restore original settings
                string odometerFileName = string.Format("{0}\\devices\\{1}\\{1}.xml", userPath, Constants.BosphorusModelId);
                if (File.Exists(odometerFileName) && File.Exists(odometerFileName + "_"))
                {
                    File.Delete(odometerFileName);
                    File.Move(odometerFileName + "_", odometerFileName);
                    File.Delete(odometerFileName + "_");
                }

            }
            catch (Exception e)
            {
                Logger.Instance.LogException(e);
            }

            // Restore default device config
            if (DefaultPresenter != null)
            {
                _ipc.UpdateSettings(DefaultPresenter.DeviceId, 0x1B04, 0xB1);
                _ipc.UpdateSettings(DefaultPresenter.DeviceId, 0x2205, 0xB1);
            }

        }

        /// <summary>
        /// Logs the type names of the old and new steps. StateExit is called on the old step even
        /// when the old and new steps are the same. The stored step, StateChanged and
        /// PropertyChanged change only when the reference differs or forceNotify is set. StateEntry
        /// then always runs on the new step with presenter. For example, SetState(Connect) while
        /// already in Connect runs Connect.StateExit and Connect.StateEntry but raises no events;
        /// adding forceNotify raises StateChanged(Connect, Connect). Passing null exits the old
        /// step, clears _state and enters nothing.
        /// </summary>
        public void SetState(OnboardingState value, DeviceArrivedEventArgs presenter = null, bool forceNotify = false)
        {
            var oldState = _state;
            var newState = value;

            var debugString = "State changed : ";
            if (oldState != null)
                debugString += oldState.GetType().Name + " -> ";
            if (newState != null)
                debugString += newState.GetType().Name;

            Logger.Instance.LogInfo(debugString);

            if (oldState != null)
                oldState.StateExit();

            if (oldState != newState || forceNotify)
            {
                _state = value;

                if (StateChanged != null)
                    StateChanged(oldState, newState);

                RaisePropertyChanged("State");
            }

            if (newState != null)
                newState.StateEntry(presenter);
        }

        /// <summary>
        /// Deferred query over _devices. It is filtered again on each enumeration, so it reflects
        /// whatever has arrived or departed by then.
        /// </summary>
        public IEnumerable<DeviceArrivedEventArgs> Presenters
        {
            get { return _devices.Values.Where(d => d.DeviceType == DeviceType.Presenter); }
        }

        public IEnumerable<DeviceArrivedEventArgs> Receivers
        {
            get { return _devices.Values.Where(d => d.DeviceType == DeviceType.Receiver); }
        }
        /// <summary>
        /// Static, so it is shared by every Onboarding instance. It is set on each presenter
        /// arrival, and PresenterDeparted leaves it unchanged.
        /// </summary>
        public static DeviceArrivedEventArgs DefaultPresenter { get; set; }

        /// <summary>
        /// Every step gets a back-reference to this instance and is created once here.
        /// </summary>
        private void BuildStates()
        {
            Splash = new SplashState(this);
            Introducing = new IntroducingState(this);
            Charge = new ChargeState(this);
            Charging = new ChargingState(this);
            Charged = new ChargedState(this);
            Pulsing = new PulsingState(this);
            PlugReceiver = new PlugReceiverState(this);
            Connect = new ConnectState(this);
            Connected = new ConnectedState(this);
            TurnOnBluetooth = new TurnOnBluetoothState(this);
            HoldButtons = new HoldButtonsState(this);
            StartTour = new StartTourState(this);
            NextSlide = new NextSlideState(this);
            PreviousSlide = new PreviousSlideState(this);
            Cursor = new CursorState(this);
            Link = new LinkState(this);
            PresentationStart = new PresentationStartState(this);
            Presentation = new PresentationState(this);
            GotBasics = new GotBasicsState(this);
        }

        private void SubscribeIPC()
        {
            _ipc.ReceiverArrived += _ipc_ReceiverArrived;
            _ipc.Ping += _ipc_Ping;
            _ipc.ReceiverDeparted += _ipc_ReceiverDeparted;
            _ipc.PresenterArrived += _ipc_PresenterArrived;
            _ipc.PresenterDeparted += _ipc_PresenterDeparted;
            _ipc.EnumerationStarted += _ipc_EnumerationStarted;
            _ipc.EnumerationFinished += _ipc_EnumerationFinished;
            _ipc.ConnectivityStatusChanged += _ipc_ConnectivityStatusChanged;
            _ipc.BatteryStatusChanged += _ipc_BatteryStatusChanged;
            _ipc.Feature += _ipc_Feature;

            // Fills IsBLESupported and IsBLETurnedOn before any command reads them.
            CheckBLEStatus();
        }

        /// <summary>
        /// Handles only the PING_TOUR_READY reply; other ping values are ignored. Setting the flag
        /// ends CheckIPC's ping loop, and the UI executable is then launched.
        /// </summary>
        private void _ipc_Ping(object sender, PingEventArgs e)
        {
            if (e.Ping == (int)PingType.PING_TOUR_READY)
            {
                IPCInstantiated = true;
                StartGalroNoUIExe();
            }
        }

        /// <summary>
        /// Asks the manager to show its UI, then reports the close to analytics with the current
        /// step.
        /// </summary>
        public void ShowUIMainMenu()
        {
            PostToMgr.SendShowUI();

            OnboardingClosing();
        }

        public void SendHapticFeedback(uint intensity = 128)
        {
            // Uses the static IpcCommunicator entry point rather than the _ipc instance. The
            // default intensity is 128.
            IpcCommunicator.SendHapticFeedback(intensity);
            Logger.Instance.LogInfo(string.Format(">> Buzz, buzz! Haptic feedback sent, value {0}.", intensity));
        }

        /// <summary>
        /// The named mutex is only a probe. If createdNew is false, another process already holds
        /// the name, meaning the UI is taken to be running, and nothing is launched. Otherwise the
        /// handle is closed at once and the UI executable is started from MainAppLocation. Failures
        /// are logged.
        /// </summary>
        public void StartGalroNoUIExe()
        {
            try
            {
                bool createdNew = false;
                Mutex uiMutex = new Mutex(true, Constants.MUTEX_NAME_UI, out createdNew);
                if (createdNew == false)
                {
                    uiMutex.Close();
                    return;
                }

                uiMutex.Close();
                Logger.Instance.LogInfo(string.Format("Trying to start PresenterUI from the onboarding"));
                string exeAndPath = Path.Combine(SpecialFolder.GetFolderPath(SpecialFolder.SpecialFolderId.MainAppLocation), Constants.GarlanixPresenterUIExe);
                Process p = new Process
                {
                    StartInfo =
                    {
                        FileName = exeAndPath
                    }
                };
                p.Start();
            }
            catch (Exception e)
            {
                Logger.Instance.LogException(e);
            }
        }
        #region DEVICE EVENT HANDLERS
        /// <summary>
        /// CheckIPC clears this flag, the PING_TOUR_READY reply sets it, and CheckIPC's worker
        /// polls it.
        /// </summary>
        public bool IPCInstantiated { get; set; }

        /// <summary>
        /// The IPC handlers only log and forward to the public methods below, which other code can
        /// also call directly.
        /// </summary>
        void _ipc_ReceiverArrived(object sender, DeviceArrivedEventArgs receiver)
        {
            Logger.Instance.LogInfo(string.Format("_ipc_ReceiverArrived : {0}, {1}, {2}", receiver.SlotNumber, receiver.ConnectivityType, receiver.ConnectivityStatus));
            ReceiverArrived(receiver);
        }

        /// <summary>
        /// Only the slot number is passed on; the dictionary entry is found by that key.
        /// </summary>
        void _ipc_ReceiverDeparted(object sender, DeviceDepartedEventArgs receiver)
        {
            Logger.Instance.LogInfo(string.Format("_ipc_ReceiverDeparted : {0}, {1}", receiver.SlotNumber, receiver.ConnectivityType));
            ReceiverDeparted(receiver.SlotNumber);
        }

        void _ipc_PresenterArrived(object sender, DeviceArrivedEventArgs presenter)
        {
            Logger.Instance.LogInfo(string.Format("_ipc_PresenterArrived : {0}, {1}, {2}", presenter.SlotNumber, presenter.ConnectivityType, presenter.ConnectivityStatus));
            PresenterArrived(presenter);
        }

        void _ipc_PresenterDeparted(object sender, DeviceDepartedEventArgs presenter)
        {
            Logger.Instance.LogInfo(string.Format("_ipc_PresenterDeparted : {0}, {1}", presenter.SlotNumber, presenter.ConnectivityType));
            PresenterDeparted(presenter.SlotNumber);
        }

        void _ipc_EnumerationStarted(object sender, EventArgs e)
        {
            Logger.Instance.LogDebug("_ipc_EnumerationStarted");
        }

        void _ipc_EnumerationFinished(object sender, EventArgs e)
        {
            Logger.Instance.LogDebug("_ipc_EnumerationFinished");
        }

        /// <summary>
        /// Looks the slot up among all tracked devices, receivers included. An unknown slot is
        /// ignored. The log line runs before the assignment, so it shows the previous status. The
        /// current step is then told about the presenter again so it can re-evaluate.
        /// </summary>
        void _ipc_ConnectivityStatusChanged(object sender, ConnectivityStatusChangedEventArgs e)
        {
            var presenter = _devices.Values.FirstOrDefault(d => d.SlotNumber == e.SlotNumber);
            if (presenter != null)
            {
                Logger.Instance.LogInfo(string.Format("_ipc_ConnectivityStatusChanged : {0}, {1}, {2}", presenter.SlotNumber, presenter.ConnectivityType, presenter.ConnectivityStatus));
                presenter.ConnectivityStatus = e.Status;
                State.PresenterArrived(presenter);
            }
        }

        /// <summary>
        /// Same pattern as connectivity: unknown slots are ignored, the logged battery values are
        /// the old ones, and the step sees the presenter again after the update.
        /// </summary>
        void _ipc_BatteryStatusChanged(object sender, BatteryStatusChangedEventArgs e)
        {
            var presenter = _devices.Values.FirstOrDefault(d => d.SlotNumber == e.SlotNumber);
            if (presenter != null)
            {
                Logger.Instance.LogInfo(string.Format("_ipc_BatteryStatusChanged : {0}, {1}, {2}, {3}, {4}",
                    presenter.SlotNumber, presenter.ConnectivityType, presenter.ConnectivityStatus, presenter.BatteryStatus, presenter.ChargeLevel));
                presenter.BatteryStatus = e.Status;
                presenter.ChargeLevel = e.ChargeLevel;
                State.PresenterArrived(presenter);
            }
        }

        /// <summary>
        /// Each of the three buttons has two ids: one whose start event means a press and one whose
        /// start event means a long press. The end event of either id becomes ButtonRelease. For
        /// example, the start of RightArrow calls ButtonPress(Next), and the start of
        /// CustomHightlight calls ButtonLongPress(Next).
        /// </summary>
        void _ipc_Feature(object sender, NotifyFeatureEventArgs e)
        {
            var controlId = (ControlId)e.ControlId;

            Logger.Instance.LogDebug(string.Format("_ipc_Feature : {0}, IsStart = {1}", controlId, e.IsStart));

            switch (controlId)
            {
                case ControlId.LeftClick:
                    if (e.IsStart) State.ButtonPress(BosphorusButton.Cursor);
                    else State.ButtonRelease(BosphorusButton.Cursor);
                    break;

                case ControlId.Cursor:
                    if (e.IsStart) State.ButtonLongPress(BosphorusButton.Cursor);
                    else State.ButtonRelease(BosphorusButton.Cursor);
                    break;

                case ControlId.RightArrow:
                    if (e.IsStart) State.ButtonPress(BosphorusButton.Next);
                    else State.ButtonRelease(BosphorusButton.Next);
                    break;

                case ControlId.CustomHightlight:
                    if (e.IsStart) State.ButtonLongPress(BosphorusButton.Next);
                    else State.ButtonRelease(BosphorusButton.Next);
                    break;

                case ControlId.LeftArrow:
                    if (e.IsStart) State.ButtonPress(BosphorusButton.Back);
                    else State.ButtonRelease(BosphorusButton.Back);
                    break;

                case ControlId.FocusScreen:
                    if (e.IsStart) State.ButtonLongPress(BosphorusButton.Back);
                    else State.ButtonRelease(BosphorusButton.Back);
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Removing a slot that is not in the dictionary does not throw, and the step is told about
        /// the departure either way.
        /// </summary>
        public void ReceiverDeparted(string slotNumber)
        {
            _devices.Remove(slotNumber);
            State.ReceiverDeparted();
        }

        /// <summary>
        /// The dictionary keeps the full receiver record, but the step receives a new
        /// DeviceArrivedEventArgs built only from the DeviceId.
        /// </summary>
        public void ReceiverArrived(DeviceArrivedEventArgs receiver)
        {
            Logger.Instance.LogInfo(string.Format("Receiver Arrived : {0}", receiver.DeviceId));
            _devices[receiver.SlotNumber] = receiver;
            State.ReceiverArrived(new DeviceArrivedEventArgs(receiver.DeviceId));
        }

        /// <summary>
        /// Unlike ReceiverDeparted, the step is notified only when the slot was being tracked,
        /// because it needs the stored presenter record.
        /// </summary>
        public void PresenterDeparted(string slotNumber)
        {
            if (_devices.ContainsKey(slotNumber))
            {
                var presenter = _devices[slotNumber];
                _devices.Remove(slotNumber);
                State.PresenterDeparted(presenter);
            }
        }

        /// <summary>
        /// Any arriving presenter becomes the default. Its ExtendedModelId is cast directly to
        /// DeviceColor, and both setters raise their change events before the device is stored and
        /// the step is notified.
        /// </summary>
        public void PresenterArrived(DeviceArrivedEventArgs presenter)
        {
            DefaultPresenter = presenter;
            DeviceColor = (DeviceColor)DefaultPresenter.ExtendedModelId;
            DeviceConnectionType = DefaultPresenter.ConnectivityType;

            _devices[presenter.SlotNumber] = presenter;
            State.PresenterArrived(presenter);
        }

        /// <summary>
        /// Clears the flag, then a background worker sends a tour request ping every second until
        /// the PING_TOUR_READY reply sets the flag. There is no attempt limit. For example, if the
        /// reply arrives after about 2.5 seconds, three pings will have been sent.
        /// </summary>
        public void CheckIPC()
        {
            IPCInstantiated = false;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, args) =>
            {
                while (!IPCInstantiated)
                {
                    Logger.Instance.LogDebug("_ipc_PING sent from Onboarding");
                    _ipc.SendPing((int)PingType.PING_TOUR_REQUEST);
                    System.Threading.Thread.Sleep(1000);
                }
            };
            worker.RunWorkerCompleted += (sender, args) =>
            {
                worker = null;
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Assigned only by CheckBLEStatus; every assignment raises PropertyChanged.
        /// </summary>
        public bool IsBLESupported
        {
            get { return _isBleSupported; }
            private set
            {
                _isBleSupported = value;
                RaisePropertyChanged("IsBLESupported");
            }
        }

        private bool _isBleSupported;
        private bool _isBleTurnedOn;

        /// <summary>
        /// Assigned only by CheckBLEStatus; every assignment raises PropertyChanged, changed or
        /// not.
        /// </summary>
        public bool IsBLETurnedOn
        {
            get { return _isBleTurnedOn; }
            private set
            {
                _isBleTurnedOn = value;
                RaisePropertyChanged("IsBLETurnedOn");
            }
        }

        /// <summary>
        /// Each read returns a new RelayCommand. It re-reads the Bluetooth status first, then goes
        /// to HoldButtons if the radio is on and to TurnOnBluetooth otherwise; IsBLESupported is
        /// not consulted.
        /// </summary>
        public ICommand BluetoothConnectCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    CheckBLEStatus();
                    if (IsBLETurnedOn)
                    {
                        SetState(HoldButtons);
                    }
                    else
                    {
                        SetState(TurnOnBluetooth);
                    }
                });
            }
        }

        /// <summary>
        /// With no presenters it goes to PlugReceiver. If presenters exist but none is connected,
        /// it goes to Connect. If the first connected presenter has a critical battery, it goes to
        /// Charge. Otherwise it goes to Connected, passing that presenter to StateEntry.
        /// </summary>
        public ICommand UnifyingConnectCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    var presenters = Presenters;
                    if (presenters.Any())
                    {
                        var connectedPresenters = presenters.Where(presenter => presenter.IsConnected());
                        if (connectedPresenters.Any())
                        {
                            var connectedPresenter = connectedPresenters.First();

                            if (connectedPresenter.HasBatteryCritical())
                            {
                                SetState(Charge);
                            }
                            else
                            {
                                SetState(Connected, connectedPresenter);
                            }
                        }
                        else
                        {
                            SetState(Connect);
                        }
                    }
                    else
                    {
                        SetState(PlugReceiver);
                    }
                });
            }
        }

        /// <summary>
        /// Restarting the tour goes to the NextSlide step.
        /// </summary>
        public ICommand RestartCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    SetState(NextSlide);
                });
            }
        }

        /// <summary>
        /// state must not be null, because its type name is read for the log line before any
        /// listeners are called.
        /// </summary>
        public void RaiseError(OnboardingState state, OnboardingError error)
        {
            Logger.Instance.LogWarning(string.Format("RaiseError : {0} {1}", state.GetType().Name, error));

            if (Error != null)
                Error(state, error);
        }


        /// <summary>
        /// The order matters. The shutdown listener is registered first, the settings are backed up
        /// and the device updates sent, then Splash becomes current before enumeration, so arrival
        /// events find a step to receive them.
        /// </summary>
        public void Start()
        {
            RegisterGlobalShutdownEvent();
            PreservePresenterSettings();
            SetState(Splash);

            _ipc.EnumerateDevices();
        }

        public void SendQueryBluetoothRadioStatus()
        {
            _ipc.SendQueryBluetoothRadioStatus();
        }

        public void SendQueryBatteryStatus(uint deviceId)
        {
            _ipc.SendQueryBatteryStatus(deviceId);
        }

        /// <summary>
        /// Set to zero by the constructor and public for the steps to use.
        /// </summary>
        public int ChargingAttemptCount;


        /// <summary>
        /// Queries BLEHelper synchronously on the calling thread; both setters raise
        /// PropertyChanged even when the values are the same.
        /// </summary>
        public void CheckBLEStatus()
        {
            Logger.Instance.LogDebug("Enter CheckBLEStatus()");
            IsBLESupported = BLEHelper.IsBLESupported();
            IsBLETurnedOn = BLEHelper.IsBLETurnedOn();

            Logger.Instance.LogDebug("Exit CheckBLEStatus()");
        }

        /// <summary>
        /// Lets a step ask the view to raise its window; nothing happens if no one has subscribed.
        /// </summary>
        public void BringToFront()
        {
            if (BringToFrontEvent != null)
                BringToFrontEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Lets a step ask the view to start its countdown; nothing happens without a subscriber.
        /// </summary>
        public void StartSecondsCountdown()
        {
            if (StartSecondsCountdownEvent != null)
                StartSecondsCountdownEvent(this, EventArgs.Empty);
        }
    }
}
