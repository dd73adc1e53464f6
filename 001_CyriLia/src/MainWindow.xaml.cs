/*
 * Runs an onboarding walkthrough window around an Onboarding object, which it uses as DataContext
 * and whose events it turns into dependency-property values, storyboard animations and an error
 * panel. The constructor starts a helper executable if no UI process with the expected name is
 * running, reads command-line flags and requests device enumeration. Loaded subscribes to the
 * Onboarding events, starts it and computes scale and translate limits from the primary monitor
 * and the canvas size. A state change plays the old state's Exit storyboard, then the new state's
 * Entry storyboard, and then tells the new state its animation has finished. An error pauses those
 * storyboards, fills a shared two-button panel with per-error click handlers and plays ErrorEntry.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using FenleRix.Util;
using Utils.Converters;

namespace CyriLia
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The last error shown. _onboarding_Error compares against it to skip repeats. Because it
        /// starts at NoError, a first call with NoError does nothing. It changes only when a
        /// different error value arrives.
        /// </summary>
        private OnboardingError _currentError = OnboardingError.NoError;
        /// <summary>
        /// Captured once in the constructor as the primary screen. Loaded uses its pixel bounds, so
        /// the scale limits never follow the window to another monitor.
        /// </summary>
        private readonly System.Windows.Forms.Screen _currentMonitor;
        /// <summary>
        /// Set to true by HandleCommandLineArguments when an argument starts with showmenu.
        /// OnClosing reads it to decide whether to show the main menu.
        /// </summary>
        public bool ShowMenuOnClose;

        /// <summary>
        /// Backing dependency property for IsBLEDeviceConnected. It stays false until a
        /// connection-type event arrives.
        /// </summary>
        private static DependencyProperty IsBLEDeviceConnectedProperty =
            DependencyProperty.Register("IsBLEDeviceConnected", typeof(bool), typeof(MainWindow),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Defaults to Unknown until _onboarding_DeviceConnectionTypeChanged copies in the value
        /// from Onboarding.
        /// </summary>
        private static DependencyProperty DeviceConnectionTypeProperty =
            DependencyProperty.Register("DeviceConnectionType", typeof(FenleRix.IPC.Types.ConnectionType), typeof(MainWindow),
                new FrameworkPropertyMetadata(FenleRix.IPC.Types.ConnectionType.Unknown));

        /// <summary>
        /// Defaults to Slate. Both the C key and the Onboarding color event write it.
        /// </summary>
        private static DependencyProperty DeviceColorProperty =
            DependencyProperty.Register("DeviceColor", typeof(DeviceColor), typeof(MainWindow),
                new FrameworkPropertyMetadata(DeviceColor.Slate));

        /// <summary>
        /// Defaults to Black, and it is registered under the exact name string given here.
        /// </summary>
        private static DependencyProperty ReceiverColorProperty =
            DependencyProperty.Register("ReceiverColorProperty", typeof(ReceiverColor), typeof(MainWindow),
                new FrameworkPropertyMetadata(ReceiverColor.Black));

        /// <summary>
        /// A private wrapper, so only this class sets the value, and it is stored in the
        /// dependency-property system rather than in a field.
        /// </summary>
        private bool IsBLEDeviceConnected
        {
            get { return (bool)GetValue(IsBLEDeviceConnectedProperty); }
            set { SetValue(IsBLEDeviceConnectedProperty, value); }
        }

        private FenleRix.IPC.Types.ConnectionType DeviceConnectionType
        {
            get { return (FenleRix.IPC.Types.ConnectionType)GetValue(DeviceConnectionTypeProperty); }
            set { SetValue(DeviceConnectionTypeProperty, value); }
        }

        private DeviceColor DeviceColor
        {
            get { return (DeviceColor)GetValue(DeviceColorProperty); }
            set { SetValue(DeviceColorProperty, value); }
        }

        private ReceiverColor ReceiverColor
        {
            get { return (ReceiverColor)GetValue(ReceiverColorProperty); }
            set { SetValue(ReceiverColorProperty, value); }
        }

        /// <summary>
        /// Created together with the window and disposed only in OnClosing, after its state has
        /// been reported.
        /// </summary>
        private readonly Onboarding _onboarding = new Onboarding();

        public MainWindow()
        {
            // Read before anything else so that Loaded can size against the same screen.
            _currentMonitor = System.Windows.Forms.Screen.PrimaryScreen;
            // Layout-dependent work waits for Loaded, because the canvas ActualWidth and
            // ActualHeight are zero before layout.
            Loaded += OnboardingWindow_Loaded;
            KeyDown += OnboardingWindow_KeyDown;

            // When no process with this name is found, Onboarding is asked to start its helper
            // executable.
            Process[] uiProcesses = Process.GetProcessesByName("CalreTixUI");
            if (uiProcesses.Length == 0)
            {
                Logger.Instance.LogInfo("UI not detected while launching the OnBoarding - launching UI");
                _onboarding.StartGalroNoUIExe();
            }

            // GetCommandLineArgs puts the program path first, and every element, that one
            // included, is checked.
            HandleCommandLineArguments(Environment.GetCommandLineArgs());

            // Requests device enumeration during construction, before Loaded has subscribed to any
            // Onboarding events.
            PostToMgr.SendEnumerateDevices();
        }

        /// <summary>
        /// State is read for the closing message before Dispose, so this order must be kept. The
        /// main menu is shown first when the showmenu argument was given. A close that a Closing
        /// listener cancels does none of this.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The base call raises Closing to listeners first, so e.Cancel already reflects their
            // decision when it is checked next.
            base.OnClosing(e);
            if (e.Cancel)
            {
                return;
            }
            if (ShowMenuOnClose)
            {
                _onboarding.ShowUIMainMenu();
            }
            // Reports the current state's ToString text.
            FenleRix.Util.PostToMgr.SendOnBoardingClosingState(_onboarding.State.ToString());

            _onboarding.Dispose();
            // Raises Closed for its listeners only after Onboarding has been disposed.
            base.OnClosed(e);
        }

        #region Not in Xaml
        /// <summary>
        /// These values are zero until Loaded computes them once. They are publicly readable but
        /// set only here.
        /// </summary>
        public double ScaleXMax { get; private set; }
        public double ScaleYMax { get; private set; }
        public double TranslateXMax { get; private set; }
        public double TranslateYMax { get; private set; }
        /// <summary>
        /// The window height minus the fully scaled canvas height, plus a margin of 20.
        /// </summary>
        public double TopMarginHeightForFinalCircle { get; private set; }

        #endregion

        /// <summary>
        /// The handlers are attached before DataContext is set and before Start runs, so any event
        /// raised during Start already reaches them.
        /// </summary>
        private void OnboardingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _onboarding.DeviceConnectionTypeChanged += _onboarding_DeviceConnectionTypeChanged;
            _onboarding.DeviceColorChanged += _onboarding_ColorChanged;
            _onboarding.Error += _onboarding_Error;
            _onboarding.StateChanged += _onboarding_StateChanged;
            _onboarding.BringToFrontEvent += _onboarding_BringToFrontEvent;
            DataContext = _onboarding;
            _onboarding.Start();

            // The IPC check runs only after Start has been called.
            _onboarding.CheckIPC();

            var source = PresentationSource.FromVisual(this);
            // TransformFromDevice converts device pixels to DIPs. At 150% scaling, M11 is about
            // 0.667. The value falls back to 1 when there is no composition target.
            var dpiX = (source?.CompositionTarget != null) ? source.CompositionTarget.TransformFromDevice.M11 : 1;
            var dpiY = (source?.CompositionTarget != null) ? source.CompositionTarget.TransformFromDevice.M22 : 1;

            // Example: a 1920 px wide monitor at 150% is 1280 DIPs. With a canvas 640 wide,
            // ScaleXMax is 2.
            ScaleXMax = _currentMonitor.Bounds.Width*dpiX/BosphorusOnboardingCanvas.ActualWidth;
            ScaleYMax = _currentMonitor.Bounds.Height*dpiY/BosphorusOnboardingCanvas.ActualHeight;

            // With the same numbers, 640 - 1280 gives -640. The value is negative whenever the
            // screen is larger than the canvas.
            TranslateXMax = BosphorusOnboardingCanvas.ActualWidth - _currentMonitor.Bounds.Width*dpiX;
            TranslateYMax = BosphorusOnboardingCanvas.ActualHeight - _currentMonitor.Bounds.Height*dpiY;

            // The smaller scale wins for both axes so the canvas scales uniformly and fits, and
            // that axis's translate value is copied as well. Example: X gives 2, Y gives 720/480 =
            // 1.5, so both become 1.5 and both translates take the Y value.
            if (ScaleXMax < ScaleYMax)
            {
                ScaleYMax = ScaleXMax;
                TranslateYMax = TranslateXMax;
            }
            else
            {
                ScaleXMax = ScaleYMax;
                TranslateXMax = TranslateYMax;
            }

            // ScaleXMax now equals ScaleYMax. Example: 720 - 480*1.5 + 20 gives 20.
            TopMarginHeightForFinalCircle = ActualHeight - BosphorusOnboardingCanvas.ActualHeight*ScaleXMax + 20;
        }

        /// <summary>
        /// Raised by Onboarding. Activate brings this window to the foreground.
        /// </summary>
        void _onboarding_BringToFrontEvent(object sender, EventArgs e)
        {
            Activate();
        }

        /// <summary>
        /// Keyboard shortcuts. Right and Left pass Next and Back to the current state's
        /// ButtonPress, D0 jumps to the Charged state, and C cycles the device color. All other
        /// keys are only logged.
        /// </summary>
        private void OnboardingWindow_KeyDown(object sender, KeyEventArgs e)
        {
            Logger.Instance.LogDebug($"OnboardingWindow_KeyDown : {e.Key}");
            switch (e.Key)
            {
                case Key.Right:
                    _onboarding.State.ButtonPress(BosphorusButton.Next);
                    break;

                case Key.Left:
                    _onboarding.State.ButtonPress(BosphorusButton.Back);
                    break;

                case Key.D0:
                    _onboarding.SetState(_onboarding.Charged);
                    break;

                case Key.C:
                    // Cycles through the three colors: silver to Gold, Gold to Slate, Slate to
                    // silver. Any other color is left unchanged.
                    switch (DeviceColor)
                    {
                        case DeviceColor.AppleSilver:
                            DeviceColor = DeviceColor.Gold;
                            break;

                        case DeviceColor.Gold:
                            DeviceColor = DeviceColor.Slate;
                            break;

                        case DeviceColor.Slate:
                            DeviceColor = DeviceColor.AppleSilver;
                            break;

                    }
                    break;
            }
        }

        void _onboarding_DeviceConnectionTypeChanged(object sender, EventArgs e)
        {
            // The dependency property is written first so that the checks below read the new
            // value.
            DeviceConnectionType = _onboarding.DeviceConnectionType;
            // The flag is true for BLE, Unifying and Bolt, and false for Unknown and any other type.
            if (DeviceConnectionType == FenleRix.IPC.Types.ConnectionType.BLE ||
                DeviceConnectionType == FenleRix.IPC.Types.ConnectionType.Unifying ||
                DeviceConnectionType == FenleRix.IPC.Types.ConnectionType.Bolt)
            {
                IsBLEDeviceConnected = true;
            }
            else
            {
                IsBLEDeviceConnected = false;
            }
        }

        void _onboarding_ColorChanged(object sender, EventArgs e)
        {
            // Copies the Onboarding color into the dependency property.
            DeviceColor = _onboarding.DeviceColor;
        }


        /// <summary>
        /// Storyboards are found by a naming convention: a state of type Foo uses the resources
        /// FooExit and FooEntry. TryFindResource returns null for a missing one, and that step is
        /// then skipped. When neither storyboard exists, AnimationCompleted is never called.
        /// </summary>
        void _onboarding_StateChanged(OnboardingState oldState, OnboardingState newState)
        {
            string exitStoryName;
            string entryStoryName;

            Storyboard oldStateExit = null;
            Storyboard newStateEntry = null;
            if (oldState != null) {
                exitStoryName = $"{oldState.GetType().Name}Exit";
                oldStateExit = TryFindResource(exitStoryName) as Storyboard;
            }
            if (newState != null) {
                entryStoryName = $"{newState.GetType().Name}Entry";
                newStateEntry = TryFindResource(entryStoryName) as Storyboard;
            }

            // Declared before the lambdas so that the entry handler can unsubscribe itself by
            // name.
            EventHandler entryCompleted = null;
            if (oldStateExit != null) {
                EventHandler exitCompleted = null;
                // Each handler removes itself, because storyboard resources are shared: a handler
                // left attached would fire again on the next Begin of the same storyboard.
                exitCompleted = (sender, e) => {
                    oldStateExit.Completed -= exitCompleted;
                    // The entry storyboard plays only if no other state change happened during the
                    // exit animation. If one did, the skipped state never gets AnimationCompleted.
                    if (newStateEntry != null && _onboarding.State == newState) {
                        entryCompleted = (sender_, e_) => {
                                    newStateEntry.Completed -= entryCompleted;
                                    if (newState != null) {
                                        newState.AnimationCompleted();
                                    }
                                };
                        newStateEntry.Completed += entryCompleted;
                        // Begin is called only after Completed has been subscribed, so the
                        // completion cannot be missed.
                        newStateEntry.Begin();
                    }
                };
                oldStateExit.Completed += exitCompleted;
                oldStateExit.Begin();
            }
            else if (newStateEntry != null) {
                entryCompleted = (sender, e) => {
                    newStateEntry.Completed -= entryCompleted;
                    // newState is non-null here, because newStateEntry is only set when newState
                    // is non-null.
                    newState.AnimationCompleted();
                };
                newStateEntry.Completed += entryCompleted;
                newStateEntry.Begin();
            }
        }

        /// <summary>
        /// Shows, switches or hides the error panel for the given state. The state selects which
        /// Entry and Exit storyboards are paused or resumed.
        /// </summary>
        private void _onboarding_Error(OnboardingState state, OnboardingError error)
        {
            // If we try to call _onboarding_Error with the exact same Error it break the Storyboard time line...
            if (_currentError == error)
            {
                return;
            }

            // Recorded first, so a nested call from a button handler with a different error is not
            // skipped.
            _currentError = error;

            LocalizationRegionConverter regionConverter = new LocalizationRegionConverter();
            // The converter result for the support page resource is turned into a string and
            // captured by the visit-support handlers below.
            string supportUrl = regionConverter.Convert(null, typeof(string), Properties.Resources.SpotlightSupportPage, null).ToString();

            // FindResource throws when the resource is missing, unlike TryFindResource in
            // _onboarding_StateChanged. Every state passed in here therefore needs both an Entry
            // and an Exit storyboard.
            Storyboard currentStateEntry = (Storyboard)FindResource($"{state.GetType().Name}Entry");
            Storyboard currentStateExit = (Storyboard)FindResource($"{state.GetType().Name}Exit");

            // NoError hides the panel with ErrorExit and resumes the storyboards that an earlier
            // call paused at the end of this method.
            if (error == OnboardingError.NoError)
            {
                Storyboard leaveError = (Storyboard)FindResource("ErrorExit");
                leaveError.Begin();
                currentStateEntry.Resume();
                currentStateExit.Resume();
                return;
            }



            // Clears the previous error's handlers before new ones are added. Otherwise a click
            // would run the handlers of every earlier error as well.
            RemoveClickEvent(ErrorPanelFirstButton);
            RemoveClickEvent(ErrorPanelSecondButton);
            switch (error)
            {
                case OnboardingError.ConnectTimeout:
                    ErrorPanelTitleText.Text = Properties.Resources.Connect_Timeout_Title;

                    ErrorPanelContentText.Visibility = Visibility.Collapsed;

                    ErrorPanelFirstButton.Visibility = Visibility.Visible;
                    ErrorPanelFirstButton.Content = Properties.Resources.Connect_Timeout_BTN_1;
                    // Every handler first clears both buttons, so further clicks do nothing until
                    // the next error attaches new handlers.
                    ErrorPanelFirstButton.Click += (sender, e) =>
                    {
                        RemoveClickEvent(ErrorPanelFirstButton);
                        RemoveClickEvent(ErrorPanelSecondButton);

                        _onboarding.SetState(_onboarding.Charge);
                    };

                    ErrorPanelSecondButton.Visibility = Visibility.Visible;
                    ErrorPanelSecondButton.Content = Properties.Resources.Connect_Timeout_BTN_2;
                    ErrorPanelSecondButton.Click += (sender, e) =>
                    {
                        RemoveClickEvent(ErrorPanelFirstButton);
                        RemoveClickEvent(ErrorPanelSecondButton);

                        _onboarding.SetState(_onboarding.Connect, null, true);
                    };
                    break;

                case OnboardingError.ConnectTimeoutDeviceProblem:
                    ErrorPanelTitleText.Text = Properties.Resources.DeviceProblemText;

                    ErrorPanelContentText.Visibility = Visibility.Collapsed;

                    ErrorPanelFirstButton.Visibility = Visibility.Visible;
                    ErrorPanelFirstButton.Content = Properties.Resources.DeviceProblemVisitSupport;
                    ErrorPanelFirstButton.Click += (sender, e) =>
                    {
                        RemoveClickEvent(ErrorPanelFirstButton);
                        RemoveClickEvent(ErrorPanelSecondButton);

                        // Opens the support link only when it is not blank, then goes through
                        // CloseButton_Click. That closes the window only when IPC is already
                        // instantiated.
                        if (!string.IsNullOrWhiteSpace(supportUrl))
                        {
                            Process.Start(supportUrl);
                        }
                        CloseButton_Click(this, null);
                    };

                    ErrorPanelSecondButton.Visibility = Visibility.Visible;
                    ErrorPanelSecondButton.Content = Properties.Resources.TryAgain;
                    ErrorPanelSecondButton.Click += (sender, e) =>
                    {
                        RemoveClickEvent(ErrorPanelFirstButton);
                        RemoveClickEvent(ErrorPanelSecondButton);

                        _onboarding.SetState(_onboarding.Connect, null, true);
                    };
                    break;

                case OnboardingError.PlugCableTimeout:
                    ErrorPanelTitleText.Text = Properties.Resources.Plug_Timeout_Title;

                    ErrorPanelContentText.Visibility = Visibility.Collapsed;

                    ErrorPanelFirstButton.Visibility = Visibility.Visible;
                    ErrorPanelFirstButton.Content = Properties.Resources.Plug_Timeout_BTN_1;
                    ErrorPanelFirstButton.Click += (sender, e) =>
                    {
                        RemoveClickEvent(ErrorPanelFirstButton);
                        RemoveClickEvent(ErrorPanelSecondButton);

                        // Reuses the cable-plugged path, which increments ChargingAttemptCount
                        // before choosing the next state.
                        CablePluggedButton_Click(this, null);
                    };

                    ErrorPanelSecondButton.Visibility = Visibility.Visible;
                    ErrorPanelSecondButton.Content = Properties.Resources.Plug_Timeout_BTN_2;
                    ErrorPanelSecondButton.Click += (sender, e) =>
                    {
                        RemoveClickEvent(ErrorPanelFirstButton);
                        RemoveClickEvent(ErrorPanelSecondButton);

                        _onboarding.SetState(_onboarding.Charge, null, true);
                    };
                    break;

                case OnboardingError.PlugReceiverTimeout:
                    ErrorPanelTitleText.Text = Properties.Resources.Plug_Receiver_Timeout;

                    ErrorPanelContentText.Visibility = Visibility.Collapsed;

                    ErrorPanelFirstButton.Visibility = Visibility.Visible;
                    ErrorPanelFirstButton.Content = Properties.Resources.Plug_Timeout_BTN_1;
                    ErrorPanelFirstButton.Click += (sender, e) =>
                    {
                        RemoveClickEvent(ErrorPanelFirstButton);
                        RemoveClickEvent(ErrorPanelSecondButton);

                        // Escalates by re-entering this method with a different error. The repeat
                        // check lets it through, the panel is refilled and ErrorEntry begins
                        // again.
                        _onboarding_Error(_onboarding.PlugReceiver, OnboardingError.PlugReceiverDeviceProblem);
                    };

                    ErrorPanelSecondButton.Visibility = Visibility.Visible;
                    ErrorPanelSecondButton.Content = Properties.Resources.Pairing_Timeout_BTN_2;
                    ErrorPanelSecondButton.Click += (sender, e) =>
                    {
                        RemoveClickEvent(ErrorPanelFirstButton);
                        RemoveClickEvent(ErrorPanelSecondButton);

                        _onboarding.SetState(_onboarding.PlugReceiver, null, true);
                    };
                    break;

                case OnboardingError.PlugReceiverDeviceProblem:
                    ErrorPanelTitleText.Text = Properties.Resources.DeviceProblemText;

                    ErrorPanelContentText.Visibility = Visibility.Collapsed;

                    ErrorPanelFirstButton.Visibility = Visibility.Visible;
                    ErrorPanelFirstButton.Content = Properties.Resources.DeviceProblemVisitSupport;
                    ErrorPanelFirstButton.Click += (sender, e) =>
                    {
                        RemoveClickEvent(ErrorPanelFirstButton);
                        RemoveClickEvent(ErrorPanelSecondButton);

                        if (!string.IsNullOrWhiteSpace(supportUrl))
                        {
                            Process.Start(supportUrl);
                        }
                        CloseButton_Click(this, null);
                    };

                    ErrorPanelSecondButton.Visibility = Visibility.Visible;
                    ErrorPanelSecondButton.Content = Properties.Resources.TryAgain;
                    ErrorPanelSecondButton.Click += (sender, e) =>
                    {
                        RemoveClickEvent(ErrorPanelFirstButton);
                        RemoveClickEvent(ErrorPanelSecondButton);

                        _onboarding.SetState(_onboarding.PlugReceiver, null, true);
                    };
                    break;


                case OnboardingError.PairingTimeout:
                    ErrorPanelTitleText.Text = Properties.Resources.Pairing_Timeout_Title;

                    ErrorPanelContentText.Visibility = Visibility.Collapsed;

                    ErrorPanelFirstButton.Visibility = Visibility.Visible;
                    ErrorPanelFirstButton.Content = Properties.Resources.Plug_Timeout_BTN_1;
                    ErrorPanelFirstButton.Click += (sender, e) =>
                    {
                        RemoveClickEvent(ErrorPanelFirstButton);
                        RemoveClickEvent(ErrorPanelSecondButton);

                        // Escalates the same way to PairingTimeoutBlinking, with HoldButtons as
                        // the state whose storyboards are paused.
                        _onboarding_Error(_onboarding.HoldButtons, OnboardingError.PairingTimeoutBlinking);
                    };

                    ErrorPanelSecondButton.Visibility = Visibility.Visible;
                    ErrorPanelSecondButton.Content = Properties.Resources.Pairing_Timeout_BTN_2;
                    ErrorPanelSecondButton.Click += (sender, e) =>
                    {
                        RemoveClickEvent(ErrorPanelFirstButton);
                        RemoveClickEvent(ErrorPanelSecondButton);

                        _onboarding.SetState(_onboarding.HoldButtons, null, true);
                    };
                    break;

                case OnboardingError.PairingTimeoutBlinking:
                    ErrorPanelTitleText.Text = Properties.Resources.Pairing_Timeout_Blinking;

                    ErrorPanelContentText.Visibility = Visibility.Collapsed;

                    ErrorPanelFirstButton.Visibility = Visibility.Visible;
                    ErrorPanelFirstButton.Content = Properties.Resources.Pairing_Timeout_BTN_1;
                    ErrorPanelFirstButton.Click += (sender, e) =>
                    {
                        RemoveClickEvent(ErrorPanelFirstButton);
                        RemoveClickEvent(ErrorPanelSecondButton);

                        _onboarding.SetState(_onboarding.HoldButtons, null, true);
                    };

                    ErrorPanelSecondButton.Visibility = Visibility.Visible;
                    ErrorPanelSecondButton.Content = Properties.Resources.ButtonTextNo;
                    ErrorPanelSecondButton.Click += (sender, e) =>
                    {
                        RemoveClickEvent(ErrorPanelFirstButton);
                        RemoveClickEvent(ErrorPanelSecondButton);

                        // After more than one charging attempt, for example a count of 2 after two
                        // cable-plugged clicks, the flow escalates to a device problem. Otherwise
                        // it goes back to Charge.
                        if (_onboarding.ChargingAttemptCount > 1)
                        {
                            _onboarding_Error(_onboarding.HoldButtons, OnboardingError.PairingTimeoutDeviceProblem);
                        }
                        else
                        {
                            _onboarding.SetState(_onboarding.Charge, null, true);
                        }
                    };
                    break;

                case OnboardingError.PairingTimeoutDeviceProblem:
                    ErrorPanelTitleText.Text = Properties.Resources.DeviceProblemText;

                    ErrorPanelContentText.Visibility = Visibility.Collapsed;

                    ErrorPanelFirstButton.Visibility = Visibility.Visible;
                    ErrorPanelFirstButton.Content = Properties.Resources.Pairing_Connect_Via_Receiver;
                    ErrorPanelFirstButton.Click += (sender, e) =>
                    {
                        RemoveClickEvent(ErrorPanelFirstButton);
                        RemoveClickEvent(ErrorPanelSecondButton);

                        _onboarding.SetState(_onboarding.PlugReceiver, null, true);
                    };

                    ErrorPanelSecondButton.Visibility = Visibility.Visible;
                    ErrorPanelSecondButton.Content = Properties.Resources.TryAgain;
                    ErrorPanelSecondButton.Click += (sender, e) =>
                    {
                        RemoveClickEvent(ErrorPanelFirstButton);
                        RemoveClickEvent(ErrorPanelSecondButton);

                        _onboarding.SetState(_onboarding.HoldButtons, null, true);
                    };
                    break;
                // This error has no buttons, only a title and content text. Its handlers were
                // already removed above.
                case OnboardingError.PresenterDeparted:
                    ErrorPanelTitleText.Text = Properties.Resources.Presenter_Departed_Title;
                    ErrorPanelContentText.Text = Properties.Resources.Presenter_Departed_Content;

                    ErrorPanelContentText.Visibility = Visibility.Visible;
                    ErrorPanelFirstButton.Visibility = Visibility.Collapsed;
                    ErrorPanelSecondButton.Visibility = Visibility.Collapsed;
                    break;

                case OnboardingError.DeviceProblem:
                    ErrorPanelTitleText.Text = Properties.Resources.DeviceProblemText;

                    ErrorPanelContentText.Visibility = Visibility.Collapsed;

                    ErrorPanelFirstButton.Visibility = Visibility.Visible;
                    ErrorPanelFirstButton.Content = Properties.Resources.DeviceProblemVisitSupport;
                    ErrorPanelFirstButton.Click += (sender, e) =>
                    {
                        RemoveClickEvent(ErrorPanelFirstButton);
                        RemoveClickEvent(ErrorPanelSecondButton);

                        if (!string.IsNullOrWhiteSpace(supportUrl))
                        {
                            Process.Start(supportUrl);
                        }
                        CloseButton_Click(this, null);
                    };

                    ErrorPanelSecondButton.Visibility = Visibility.Visible;
                    ErrorPanelSecondButton.Content = Properties.Resources.TryAgain;
                    ErrorPanelSecondButton.Click += (sender, e) =>
                    {
                        RemoveClickEvent(ErrorPanelFirstButton);
                        RemoveClickEvent(ErrorPanelSecondButton);

                        _onboarding.SetState(_onboarding.Charge, null, true);
                    };
                    break;
            }

            // Freezes the current state's animation behind the panel. The NoError branch resumes
            // it.
            currentStateEntry.Pause();
            currentStateExit.Pause();
            Storyboard showError = (Storyboard)FindResource($"ErrorEntry");
            showError.Begin();
        }

        /// <summary>
        /// Increments the count before checking it: the first click gives 1 and leads to Charging,
        /// and every later click leads to Pulsing.
        /// </summary>
        private void CablePluggedButton_Click(object sender, RoutedEventArgs e)
        {
            ++_onboarding.ChargingAttemptCount;
            if (_onboarding.ChargingAttemptCount > 1)
                _onboarding.SetState(_onboarding.Pulsing);
            else
                _onboarding.SetState(_onboarding.Charging);
        }

        /// <summary>
        /// A Yes answer in the pulsing step moves on to Charging.
        /// </summary>
        private void PulsingStateYesButton_Click(object sender, RoutedEventArgs e)
        {
            _onboarding.SetState(_onboarding.Charging);
        }


        private void PulsingStateNoButton_Click(object sender, RoutedEventArgs e)
        {
            // A No answer shows DeviceProblem, with Pulsing as the state whose storyboards are
            // paused.
            _onboarding_Error(_onboarding.Pulsing, OnboardingError.DeviceProblem);
        }

        private void LinkButton_Click(object sender, RoutedEventArgs e)
        {
            _onboarding.SetState(_onboarding.PresentationStart);

        }

        /// <summary>
        /// If IPC is not up yet, the helper executable is started and the window stays open.
        /// Otherwise settings are restored and Close runs, which leads to OnClosing.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (!_onboarding.IPCInstantiated)
            {
                _onboarding.StartGalroNoUIExe();
            }
            else
            {
                _onboarding.RestoreSettings();
                Close();
            }
        }


        private void NextSlideShortcut_Click(object sender, RoutedEventArgs e)
        {
            _onboarding.SetState(_onboarding.NextSlide);
        }

        private void CursorShortcut_Click(object sender, RoutedEventArgs e)
        {
            _onboarding.SetState(_onboarding.Cursor);
        }

        private void PresentationStartShortcut_Click(object sender, RoutedEventArgs e)
        {
            _onboarding.SetState(_onboarding.PresentationStart);
        }

        /// <summary>
        /// Reads the non-public UIElement.EventHandlersStore by reflection. The store is null until
        /// a handler has ever been added, and then an empty array is returned; so it is when the
        /// store holds no handlers for the event.
        /// </summary>
        private static RoutedEventHandlerInfo[] GetRoutedEventHandlers(UIElement element, RoutedEvent routedEvent)
        {
            PropertyInfo eventHandlersStoreProperty = typeof(UIElement).GetProperty(
                    "EventHandlersStore", BindingFlags.Instance | BindingFlags.NonPublic);
            // A null store means no handler was ever added, so an empty array is returned.
            object eventHandlersStore = eventHandlersStoreProperty.GetValue(element, null);
            if (eventHandlersStore == null)
                return (new RoutedEventHandlerInfo[0]);

            MethodInfo getRoutedEventHandlers = eventHandlersStore.GetType().GetMethod(
                "GetRoutedEventHandlers", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            // Asks the store for the handlers of one routed event, and a null result becomes an
            // empty array.
            RoutedEventHandlerInfo[] handlers =
                (RoutedEventHandlerInfo[])getRoutedEventHandlers.Invoke(eventHandlersStore, new object[] { routedEvent });

            return (handlers ?? new RoutedEventHandlerInfo[0]);
        }

        /// <summary>
        /// Removes every Click handler on the button, including any attached outside
        /// _onboarding_Error, not only the lambdas added there.
        /// </summary>
        private void RemoveClickEvent(Button b)
        {
            var handlers = GetRoutedEventHandlers(b, Button.ClickEvent);
            foreach (var e in handlers)
            {
                // The handlers array is a snapshot, so removing handlers during the loop does not
                // disturb the iteration.
                b.Click -= (RoutedEventHandler)e.Handler;
            }
        }

        private void HandleCommandLineArguments(string[] commandLineArguments)
        {
            foreach (string commandLineArgument in commandLineArguments)
            {
                // A case-insensitive prefix match, so both "ShowMenu" and "showmenu=1" set the
                // flag.
                if (commandLineArgument.StartsWith("showmenu", StringComparison.InvariantCultureIgnoreCase))
                {
                    Logger.Instance.LogInfo("CyriLia Command-line Show UI parameter detected");
                    ShowMenuOnClose = true;
                }
            }
        }

        private void MainWindow_OnDeactivated(object sender, EventArgs e)
        {
            // Dims the window while it is inactive by raising both overlay borders to 0.8 opacity.
            // MainWindow_OnActivated sets them back to 0.
            DeactivatedWindowFullscreenBorder.Opacity = 0.8;
            DeactivatedWindowSmallscreenBorder.Opacity = 0.8;
        }

        private void MainWindow_OnActivated(object sender, EventArgs e)
        {
            DeactivatedWindowFullscreenBorder.Opacity = 0;
            DeactivatedWindowSmallscreenBorder.Opacity = 0;
        }
    }

    /// <summary>
    /// The error codes passed to _onboarding_Error. NoError hides the panel, and the other values
    /// pick the text and buttons shown.
    /// </summary>
    public enum OnboardingError
    {
        NoError,
        PremisesError,
        ConnectTimeout,
        ConnectTimeoutDeviceProblem,
        PlugCableTimeout,
        PlugReceiverTimeout,
        PlugReceiverDeviceProblem,
        PairingTimeout,
        PairingTimeoutBlinking,
        PairingTimeoutDeviceProblem,
        PresenterDeparted,
        DeviceProblem
    }
}
