/*
 * A state machine for the onboarding flow: each state derives from OnboardingState, overrides only
 * the hooks it reacts to, and moves on by calling Onboarding.SetState or reports a problem through
 * Onboarding.RaiseError. Most states wait until AnimationCompleted, then call StartTimer, and
 * their OnTimer decides the next state on the UI thread. The device each state works on is held in
 * Presenter, and its battery and connection checks come from the DeviceArrivedExtensions helpers.
 * The chain runs from Splash and Introducing through the charging, receiver, Bluetooth and connect
 * states to StartTour and the slide, cursor and presentation steps.
 */
using System;
using System.Windows;
using System.Linq;
using System.Timers;
using System.Windows.Threading;
using TaltaRel;
using GalaSoft.MvvmLight;

namespace CyriLia
{
    /// <summary>
    /// Derives from ViewModelBase so that a change to Presenter reaches bindings. Every hook is
    /// virtual and does nothing by default, so an event a state does not override is ignored.
    /// </summary>
    internal abstract class OnboardingState : ViewModelBase
    {
        /// <summary>
        /// The device the current state works on. It can be null, and several states check for that
        /// before using it.
        /// </summary>
        private DeviceArrivedEventArgs _presenter;
        /// <summary>
        /// Set by AnimationCompleted and cleared by StateExit. The slide states ignore button
        /// presses while it is false.
        /// </summary>
        protected bool _animationCompleted;
        /// <summary>
        /// Holds the timer from the latest StartTimer call. OnTimerElapsed compares against it to
        /// drop elapses from older timers.
        /// </summary>
        private Timer _timer;

        protected OnboardingState(Onboarding onboarding)
        {
            this.Onboarding = onboarding;
        }

        public Onboarding Onboarding { get; private set; }

        /// <summary>
        /// PropertyChanged is raised only when a different instance is assigned. Assigning the same
        /// instance again raises nothing.
        /// </summary>
        public DeviceArrivedEventArgs Presenter
        {
            get { return _presenter; }
            private set
            {
                var oldValue = _presenter;
                var newValue = value;
                
                //Workaround for Mono bug causing crash when the comparison uses != operator
                if (ReferenceEquals(oldValue, newValue) == false)
                {
                    _presenter = newValue;
                    RaisePropertyChanged(() => this.Presenter);
                }
            }
        }

        #region API

        /// <summary>
        /// Every override in this file calls this first, so Presenter already holds the new device
        /// before its own steps run.
        /// </summary>
        public virtual void StateEntry(DeviceArrivedEventArgs presenter)
        {
            Presenter = presenter;
        }

        /// <summary>
        /// Overrides must call this base. Clearing the flag makes button presses in the next entry
        /// wait for that entry's animation. Stopping the timer keeps an old timeout from firing,
        /// and RaiseError with NoError clears any error the state showed.
        /// </summary>
        public virtual void StateExit()
        {
            _animationCompleted = false;
            
            if(_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
            }

            Onboarding.RaiseError(this, OnboardingError.NoError);
        }

        /// <summary>
        /// The base only sets the flag. Overrides call it first, then usually start a timer, so the
        /// timeout counts from the end of the animation.
        /// </summary>
        public virtual void AnimationCompleted()
        {
            _animationCompleted = true;
        }

        /// <summary>
        /// The button and device hooks below are empty. A state reacts to an event only by
        /// overriding the matching hook.
        /// </summary>
        public virtual void ButtonPress(BosphorusButton button)
        {

        }

        public virtual void ButtonLongPress(BosphorusButton button)
        {

        }

        public virtual void ButtonRelease(BosphorusButton button)
        {

        }

        public virtual void ReceiverArrived(DeviceArrivedEventArgs receiver)
        {

        }

        public virtual void ReceiverDeparted()
        {

        }

        public virtual void PresenterArrived(DeviceArrivedEventArgs presenter)
        {

        }

        public virtual void PresenterDeparted(DeviceArrivedEventArgs presenter)
        {

        }

        #endregion

        #region Timer

        /// <summary>
        /// System.Timers.Timer throws when timeoutMs is zero or negative. Its Elapsed event runs on
        /// a thread-pool thread, which is why OnTimerElapsed marshals to the UI dispatcher.
        /// </summary>
        public void StartTimer(int timeoutMs)
        {
            _timer = new Timer(timeoutMs);
            _timer.Elapsed += OnTimerElapsed;
            _timer.Start();
        }

        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // AutoReset defaults to true, so stopping first makes each StartTimer call fire at
            // most once. Repeating needs another StartTimer call. The timer that fired is the one
            // stopped, since _timer may already hold a newer entry's timer.
            var timer = (Timer)sender;
            timer.Stop();
            timer.Dispose();

            // Only run OnTimer if the OnboardingState is active and this is its current timer
            if(this.Onboarding.State == this && timer == _timer)
            {
                // Application.Current is null when no WPF application is running, and then the
                // elapse is dropped without calling OnTimer.
                var application = Application.Current;
                if(application != null && application.Dispatcher != null)
                {
                    // Invoke waits for the UI thread. The state is checked again inside because a
                    // transition can happen between the thread-pool check and the dispatcher
                    // running this delegate.
                    application.Dispatcher.Invoke(new Action(() =>
                    {
                        // Only run OnTimer if the OnboardingState is active
                        if(this.Onboarding.State == this)
                        {
                            OnTimer();
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread, and only while this state is still the current one.
        /// </summary>
        protected virtual void OnTimer()
        {

        }

        #endregion
    }

    /// <summary>
    /// Shows for 2000 ms after its animation, then moves to Introducing.
    /// </summary>
    internal sealed class SplashState : OnboardingState
    {
        public SplashState(Onboarding onboarding)
            : base(onboarding)
        {
        }

        public override void AnimationCompleted()
        {
            base.AnimationCompleted();

            this.StartTimer(2000);
        }

        protected override void OnTimer()
        {
            this.Onboarding.SetState(this.Onboarding.Introducing);
        }
    }

    /// <summary>
    /// After its animation and a 2000 ms pause, chooses the first real step from the devices
    /// present.
    /// </summary>
    internal sealed class IntroducingState : OnboardingState
    {
        public IntroducingState(Onboarding onboarding)
            : base(onboarding)
        {
        }

        public override void AnimationCompleted()
        {
            base.AnimationCompleted();

            this.StartTimer(2000);
        }

        /// <summary>
        /// A USB presenter is preferred over a Bluetooth one. For example, a single connected
        /// Bluetooth presenter at ChargeLevel 3 that is Recharging leads to Charging, and the same
        /// presenter at level 40 leads to StartTour. With no presenters, one or more receivers lead
        /// to Connect, and none at all leads to Charge.
        /// </summary>
        protected override void OnTimer()
        {
            var presenters = this.Onboarding.Presenters;
            if(presenters.Count() > 0)
            {
                var presentersUSB = presenters.Where(presenter => presenter.ConnectivityType == FenleRix.IPC.Types.ConnectionType.USB);
                if(presentersUSB.Count() > 0)
                {
                    var presenter = presentersUSB.First();
                    if(presenter.IsConnected())
                    {
                        if(presenter.HasBatteryCritical())
                        {
                            if(presenter.IsCharging())
                            {
                                this.Onboarding.SetState(this.Onboarding.Charging, presenter);
                            }
                            else
                            {
                                this.Onboarding.SetState(this.Onboarding.Charge, presenter);
                            }
                        }
                        else
                        {
                            this.Onboarding.SetState(this.Onboarding.StartTour, presenter);
                        }
                    }
                    else
                    {
                        this.Onboarding.SetState(this.Onboarding.Connect, presenter);
                    }
                }
                else
                {
                    var presentersBT = presenters.Where(presenter => presenter.ConnectivityType == FenleRix.IPC.Types.ConnectionType.Bluetooth);
                    if(presentersBT.Count() > 0)
                    {
                        var presenter = presentersBT.First();
                        if(presenter.IsConnected())
                        {
                            if(presenter.HasBatteryCritical())
                            {
                                if(presenter.IsCharging())
                                {
                                    this.Onboarding.SetState(this.Onboarding.Charging, presenter);
                                }
                                else
                                {
                                    this.Onboarding.SetState(this.Onboarding.Charge, presenter);
                                }
                            }
                            else
                            {
                                this.Onboarding.SetState(this.Onboarding.StartTour, presenter);
                            }
                        }
                        else
                        {
                            this.Onboarding.SetState(this.Onboarding.Connect, presenter);
                        }
                    }
                    else
                    {
                        // Presenters exist but none is USB or Bluetooth, so Charge is entered
                        // without a presenter argument.
                        this.Onboarding.SetState(this.Onboarding.Charge);
                    }
                }
            }
            else
            {
                var receivers = this.Onboarding.Receivers;
                if(receivers.Any())
                {
                    this.Onboarding.SetState(this.Onboarding.Connect);
                }
                else
                {
                    this.Onboarding.SetState(this.Onboarding.Charge);
                }
            }
        }
    }

    /// <summary>
    /// Waits for the presenter to be plugged in and charging.
    /// </summary>
    internal sealed class ChargeState : OnboardingState
    {
        public ChargeState(Onboarding onboarding)
            : base(onboarding)
        {
        }

        /// <summary>
        /// If the presenter is already connected and Recharging, the 30 s wait is skipped.
        /// </summary>
        public override void AnimationCompleted()
        {
            base.AnimationCompleted();

            var presenter = this.Presenter;
            if(presenter != null && presenter.IsConnected() && presenter.IsCharging())
            {
                this.Onboarding.SetState(this.Onboarding.Charging, presenter);
            }
            else
            {
                this.StartTimer(30 * 1000);
            }
        }

        /// <summary>
        /// Checks once more when the 30 s run out. It starts no new timer, so after
        /// PlugCableTimeout is raised nothing is checked again until another event arrives.
        /// </summary>
        protected override void OnTimer()
        {
            var presenter = this.Presenter;
            if(presenter != null && presenter.IsConnected() && presenter.IsCharging())
            {
                this.Onboarding.SetState(this.Onboarding.Charging, presenter);
            }
            else
            {
                this.Onboarding.RaiseError(this, OnboardingError.PlugCableTimeout);
            }
        }

        /// <summary>
        /// Moves straight to Charged only for a connected presenter above the critical level. For
        /// example, an arrival at ChargeLevel 4 is ignored even while Recharging.
        /// </summary>
        public override void PresenterArrived(DeviceArrivedEventArgs presenter)
        {
            if(presenter.IsConnected() && presenter.HasBatteryCritical() == false)
            {
                this.Onboarding.SetState(this.Onboarding.Charged, presenter);
            }
        }
    }

    /// <summary>
    /// Acts as a pass-through: once its animation ends it moves to Charged with the current
    /// Presenter and brings the window forward.
    /// </summary>
    internal sealed class ChargingState : OnboardingState
    {
        public ChargingState(Onboarding onboarding)
            : base(onboarding)
        {
        }

        public override void AnimationCompleted()
        {
            base.AnimationCompleted();

            this.Onboarding.SetState(this.Onboarding.Charged, this.Presenter);
            this.Onboarding.BringToFront();
        }

        /// <summary>
        /// Uses the same rule as ChargeState: only a connected presenter above level 5 jumps to
        /// Charged.
        /// </summary>
        public override void PresenterArrived(DeviceArrivedEventArgs presenter)
        {
            if(presenter.IsConnected() && presenter.HasBatteryCritical() == false)
            {
                this.Onboarding.SetState(this.Onboarding.Charged, presenter);
            }
        }
    }

    /// <summary>
    /// Confirms the charge, then rechecks the devices 2000 ms after its animation.
    /// </summary>
    internal sealed class ChargedState : OnboardingState
    {
        public ChargedState(Onboarding onboarding)
            : base(onboarding)
        {
        }

        public override void StateEntry(DeviceArrivedEventArgs presenter)
        {
            base.StateEntry(presenter);

            this.Onboarding.BringToFront();

            // The battery status query goes by DeviceId and is skipped when the state is entered
            // without a presenter.
            if (presenter != null)
            {
                this.Onboarding.SendQueryBatteryStatus(presenter.DeviceId);
            }
        }

        public override void AnimationCompleted()
        {
            base.AnimationCompleted();

            this.StartTimer(2000);
        }

        /// <summary>
        /// Takes a snapshot of the presenters and uses the first connected one of any connection
        /// type. A critical level leads to Charge, not Charging, whatever the BatteryStatus. If
        /// presenters exist but none is connected, the next state is Connect, and with no
        /// presenters it is PlugReceiver.
        /// </summary>
        protected override void OnTimer()
        {
            var presenters = this.Onboarding.Presenters.ToList();
            if (presenters.Any())
            {
                var presenter = presenters.FirstOrDefault(p => p.IsConnected());
                if (presenter != null)
                {
                    if(presenter.HasBatteryCritical())
                    {
                        this.Onboarding.SetState(this.Onboarding.Charge, presenter);
                    }
                    else
                    {
                        this.Onboarding.SetState(this.Onboarding.StartTour, presenter);
                    }
                }
                else
                {
                    this.Onboarding.SetState(this.Onboarding.Connect);
                }
            }
            else
            {
                this.Onboarding.SetState(this.Onboarding.PlugReceiver);
            }
        }
    }

    /// <summary>
    /// Waits for a receiver or presenter to arrive, and raises PlugReceiverTimeout after 60 s.
    /// </summary>
    internal sealed class PlugReceiverState : OnboardingState
    {
        public PlugReceiverState(Onboarding onboarding)
            : base(onboarding)
        {
        }

        public override void StateEntry(DeviceArrivedEventArgs presenter)
        {
            base.StateEntry(presenter);

            this.Onboarding.CheckBLEStatus();

            // Any receiver that is already connected skips this state at once, because SetState is
            // called from inside StateEntry.
            var receivers = this.Onboarding.Receivers;
            if (receivers.Count(rec => rec.ConnectivityStatus) > 0)
            {
                this.Onboarding.SetState(this.Onboarding.Connect);
            }
        }

        /// <summary>
        /// A connected arrival goes to Connected with that device. Otherwise Connect is given the
        /// device so it can keep working with it.
        /// </summary>
        public override void ReceiverArrived(DeviceArrivedEventArgs receiver)
        {
            if(receiver.IsConnected())
            {
                this.Onboarding.SetState(this.Onboarding.Connected, receiver);
            }
            else
            {
                this.Onboarding.SetState(this.Onboarding.Connect, receiver);
            }
        }

        public override void PresenterArrived(DeviceArrivedEventArgs presenter)
        {
            if(presenter.IsConnected())
            {
                this.Onboarding.SetState(this.Onboarding.Connected, presenter);
            }
            else
            {
                this.Onboarding.SetState(this.Onboarding.Connect, presenter);
            }
        }

        public override void AnimationCompleted()
        {
            base.AnimationCompleted();

            this.StartTimer(60 * 1000);
        }

        /// <summary>
        /// Bluetooth status is refreshed before the timeout error is raised.
        /// </summary>
        protected override void OnTimer()
        {
            this.Onboarding.CheckBLEStatus();
            this.Onboarding.RaiseError(this, OnboardingError.PlugReceiverTimeout);
        }
    }

    /// <summary>
    /// Opens the Bluetooth settings window and polls every 2000 ms until Bluetooth reports on, then
    /// moves to HoldButtons.
    /// </summary>
    internal sealed class TurnOnBluetoothState : OnboardingState
    {
        public TurnOnBluetoothState(Onboarding onboarding)
            : base(onboarding)
        {
        }

        public override void AnimationCompleted()
        {
            base.AnimationCompleted();

            Utils.BLEHelper.OpenBluetoothSettingsWindow();

            this.StartTimer(2000);
        }

        protected override void OnTimer()
        {
            // If Bluetooth was detected turned on we can proceed to next state
            this.Onboarding.CheckBLEStatus();
            if(this.Onboarding.IsBLETurnedOn)
            {
                this.Onboarding.SetState(this.Onboarding.HoldButtons);
            }
            else
            {
                // Re-arms the timer, so polling has no limit while this state stays active.
                this.StartTimer(2000);
            }
        }

        public override void ReceiverArrived(DeviceArrivedEventArgs receiver)
        {
            if (receiver.IsConnected())
            {
                this.Onboarding.SetState(this.Onboarding.Connected, receiver);
            }
            else
            {
                this.Onboarding.SetState(this.Onboarding.Connect, receiver);
            }
        }

        public override void PresenterArrived(DeviceArrivedEventArgs presenter)
        {
            if (presenter.IsConnected())
            {
                this.Onboarding.SetState(this.Onboarding.Connected, presenter);
            }
            else
            {
                this.Onboarding.SetState(this.Onboarding.Connect, presenter);
            }
        }
    }

    /// <summary>
    /// Gives the user 60 s to pair with the Bluetooth settings window open, and raises
    /// PairingTimeout if nothing arrives.
    /// </summary>
    internal sealed class HoldButtonsState : OnboardingState
    {
        public HoldButtonsState(Onboarding onboarding)
            : base(onboarding)
        {
        }

        public override void AnimationCompleted()
        {
            base.AnimationCompleted();

            /// open the bluetooth settings page
            Utils.BLEHelper.OpenBluetoothSettingsWindow();

            this.StartTimer(60 * 1000);
        }

        protected override void OnTimer()
        {
            this.Onboarding.RaiseError(this, OnboardingError.PairingTimeout);
        }

        public override void ReceiverArrived(DeviceArrivedEventArgs receiver)
        {
            if (receiver.IsConnected())
            {
                this.Onboarding.SetState(this.Onboarding.Connected, receiver);
            }
            else
            {
                this.Onboarding.SetState(this.Onboarding.Connect, receiver);
            }
        }

        public override void PresenterArrived(DeviceArrivedEventArgs presenter)
        {
            if (presenter.IsConnected())
            {
                this.Onboarding.SetState(this.Onboarding.Connected, presenter);
            }
            else
            {
                this.Onboarding.SetState(this.Onboarding.Connect, presenter);
            }
        }
    }

    /// <summary>
    /// Waits 30 s for a connected presenter and brings the window forward once the animation ends.
    /// </summary>
    internal sealed class ConnectState : OnboardingState
    {
        public ConnectState(Onboarding onboarding)
            : base(onboarding)
        {
        }

        public override void AnimationCompleted()
        {
            base.AnimationCompleted();

            this.StartTimer(30 * 1000);
            this.Onboarding.BringToFront();
        }

        /// <summary>
        /// A ChargingAttemptCount of 2 or more raises the device-problem error, while 0 or 1 raises
        /// the plain ConnectTimeout.
        /// </summary>
        protected override void OnTimer()
        {
           if(this.Onboarding.ChargingAttemptCount > 1)
            {
                this.Onboarding.RaiseError(this, OnboardingError.ConnectTimeoutDeviceProblem);
            }
            else
            {
                this.Onboarding.RaiseError(this, OnboardingError.ConnectTimeout);
            }
        }

        /// <summary>
        /// An arrival that is not connected is ignored, so the 30 s timer keeps running.
        /// </summary>
        public override void PresenterArrived(DeviceArrivedEventArgs presenter)
        {
            if (presenter.IsConnected())
            {
                this.Onboarding.SetState(this.Onboarding.Connected, presenter);
            }
        }
        
        /// <summary>
        /// Only a USB departure in the same slot as the current Presenter goes back to
        /// PlugReceiver. Bluetooth departures, other slots, and a null Presenter are all ignored.
        /// </summary>
        public override void PresenterDeparted(DeviceArrivedEventArgs presenter)
        {
            if (presenter.ConnectivityType == FenleRix.IPC.Types.ConnectionType.USB &&
                this.Presenter != null &&
                presenter.SlotNumber == this.Presenter.SlotNumber)
            {
                this.Onboarding.SetState(this.Onboarding.PlugReceiver, presenter);
            }
        }

        /// <summary>
        /// Any receiver departure returns to PlugReceiver, whichever receiver it was.
        /// </summary>
        public override void ReceiverDeparted()
        {
            this.Onboarding.SetState(this.Onboarding.PlugReceiver);
        }
    }

    /// <summary>
    /// Base for the tour steps. When a presenter leaves, it raises an error but stays in the same
    /// step, and a connected arrival clears the error so the user continues where they were.
    /// </summary>
    internal abstract class ConnectedBaseState : OnboardingState
    {
        public ConnectedBaseState(Onboarding onboarding)
            : base(onboarding)
        {
        }

        public override void PresenterDeparted(DeviceArrivedEventArgs presenter)
        {
            this.Onboarding.RaiseError(this, OnboardingError.PresenterDeparted);
        }

        public override void PresenterArrived(DeviceArrivedEventArgs presenter)
        {
            if (presenter.IsConnected())
            {
                this.Onboarding.RaiseError(this, OnboardingError.NoError);
            }
            else
            {
                this.Onboarding.RaiseError(this, OnboardingError.PresenterDeparted);
            }
        }
    }

    /// <summary>
    /// A connected arrival moves to Connected. An unconnected arrival does nothing here, because
    /// this override replaces the base error handling for arrivals while departures still raise
    /// PresenterDeparted.
    /// </summary>
    internal sealed class PulsingState : ConnectedBaseState
    {
        public PulsingState(Onboarding onboarding)
            : base(onboarding)
        {
        }

        public override void PresenterArrived(DeviceArrivedEventArgs presenter)
        {
            if (presenter.IsConnected())
            {
                this.Onboarding.SetState(this.Onboarding.Connected, presenter);
            }
        }
    }

    /// <summary>
    /// Derives from OnboardingState rather than ConnectedBaseState, so a departure leaves for
    /// PlugReceiver instead of raising an error.
    /// </summary>
    internal sealed class ConnectedState : OnboardingState
    {
        public ConnectedState(Onboarding onboarding)
            : base(onboarding)
        {
        }

        public override void AnimationCompleted()
        {
            base.AnimationCompleted();

            this.StartTimer(2000);
        }

        /// <summary>
        /// Uses the same battery rule as Introducing, for example level 5 and not Recharging leads
        /// to Charge. With a null Presenter nothing happens and no timer is re-armed, so the state
        /// stays put.
        /// </summary>
        protected override void OnTimer()
        {
            var presenter = this.Presenter;
            if(presenter != null)
            {
                if(presenter.HasBatteryCritical())
                {
                    if(presenter.IsCharging())
                    {
                        this.Onboarding.SetState(this.Onboarding.Charging, presenter);
                    }
                    else
                    {
                        this.Onboarding.SetState(this.Onboarding.Charge, presenter);
                    }
                }
                else
                {
                    this.Onboarding.SetState(this.Onboarding.StartTour, presenter);
                }
            }
        }

        public override void PresenterDeparted(DeviceArrivedEventArgs presenter)
        {
            this.Onboarding.SetState(this.Onboarding.PlugReceiver, presenter);
        }
    }

    /// <summary>
    /// First tour step. A Next press after the animation goes to NextSlide, and a departure goes
    /// back to PlugReceiver.
    /// </summary>
    internal sealed class StartTourState : OnboardingState
    {
        public StartTourState(Onboarding onboarding)
            : base(onboarding)
        {
        }

        public override void StateEntry(DeviceArrivedEventArgs presenter)
        {
            base.StateEntry(presenter);

            this.Onboarding.BringToFront();
        }

        public override void ButtonPress(BosphorusButton button)
        {
            if( _animationCompleted == true && button == BosphorusButton.Next )
            {
                Onboarding.SetState(Onboarding.NextSlide);
            }
        }

        public override void PresenterDeparted(DeviceArrivedEventArgs presenter)
        {
            this.Onboarding.SetState(this.Onboarding.PlugReceiver, presenter);
        }
    }

    /// <summary>
    /// Waits for the Next button, but only after the animation, then moves to PreviousSlide.
    /// </summary>
    internal sealed class NextSlideState : ConnectedBaseState
    {
        public NextSlideState(Onboarding onboarding)
            : base(onboarding)
        {
        }

        public override void StateEntry(DeviceArrivedEventArgs presenter)
        {
            base.StateEntry(presenter);

            this.Onboarding.BringToFront();
        }

        public override void ButtonPress(BosphorusButton button)
        {
            if (_animationCompleted == true && button == BosphorusButton.Next)
            {
                Onboarding.SetState(Onboarding.PreviousSlide);
            }
        }
    }

    /// <summary>
    /// Moves to Cursor on a Back press made after the animation has completed.
    /// </summary>
    internal sealed class PreviousSlideState : ConnectedBaseState
    {
        public PreviousSlideState(Onboarding onboarding)
            : base(onboarding)
        {
        }

        public override void StateEntry(DeviceArrivedEventArgs presenter)
        {
            base.StateEntry(presenter);

            this.Onboarding.BringToFront();
        }

        public override void ButtonPress(BosphorusButton button)
        {
            if (_animationCompleted == true && button == BosphorusButton.Back)
            {
                Onboarding.SetState(Onboarding.Cursor);
            }
        }
    }

    /// <summary>
    /// A long press of the Cursor button moves to Link. Unlike the slide steps, it does not wait
    /// for the animation.
    /// </summary>
    internal sealed class CursorState : ConnectedBaseState
    {
        public CursorState(Onboarding onboarding)
            : base(onboarding)
        {
        }

        public override void ButtonLongPress(BosphorusButton button)
        {
            if ( button == BosphorusButton.Cursor)
            {
                Onboarding.SetState(Onboarding.Link);
            }
        }

        public override void AnimationCompleted()
        {
            base.AnimationCompleted();
            // Centers the mouse on the primary screen using integer division, so 1920x1080 gives
            // (960, 540) and a width of 1367 gives x = 683.
            var screenSize = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            System.Windows.Forms.Cursor.Position = new System.Drawing.Point(screenSize.Width / 2, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height/2);
        }
    }

    /// <summary>
    /// Adds nothing beyond the presenter error handling of ConnectedBaseState, and leaves only
    /// through a SetState call made elsewhere.
    /// </summary>
    internal sealed class LinkState : ConnectedBaseState
    {
        public LinkState(Onboarding onboarding)
            : base(onboarding)
        {
        }
    }

    /// <summary>
    /// Moves to Presentation 1000 ms after its animation ends.
    /// </summary>
    internal sealed class PresentationStartState : ConnectedBaseState
    {
        public PresentationStartState(Onboarding onboarding)
            : base(onboarding)
        {
        }

        public override void AnimationCompleted()
        {
            base.AnimationCompleted();

            this.StartTimer(1000);
        }

        protected override void OnTimer()
        {
            this.Onboarding.SetState(this.Onboarding.Presentation);
        }
    }

    internal sealed class PresentationState : ConnectedBaseState
    {
        /// <summary>
        /// Created once per instance and reused on every entry. Its handler is attached only once,
        /// in the constructor.
        /// </summary>
        private System.Timers.Timer hapticTimer = new System.Timers.Timer();
        public PresentationState(Onboarding onboarding)
            : base(onboarding)
        {
            hapticTimer.Elapsed += hapticTimer_Elapsed;
        }

        public override void StateEntry(DeviceArrivedEventArgs presenter)
        {
            base.StateEntry(presenter);

            // Resetting Interval to 5700 on each entry restarts the two-pulse sequence from its
            // first step.
            hapticTimer.Interval = 5700;
            hapticTimer.Start();
        }

        /// <summary>
        /// Runs on a thread-pool thread. The first tick, 5700 ms after entry, switches the interval
        /// to 10200, so the second tick comes 10200 ms later, 15900 ms after entry, and then stops
        /// the timer. One haptic command is sent on each tick, two in total.
        /// </summary>
        private void hapticTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (hapticTimer.Interval == 5700)
            {
                hapticTimer.Interval = 10200;
            }
            else
            {
                hapticTimer.Stop();
            }
            Onboarding.SendHapticFeedback(0x80);
        }

        /// <summary>
        /// Stops the haptic sequence so that no pulses are sent after the state is left.
        /// </summary>
        public override void StateExit()
        {
            base.StateExit();
            hapticTimer.Stop();
        }

        public override void AnimationCompleted()
        {
            base.AnimationCompleted();

            // This 1500 ms state timer is separate from hapticTimer and leads to GotBasics.
            this.StartTimer(1500);
        }

        protected override void OnTimer()
        {
            this.Onboarding.SetState(this.Onboarding.GotBasics);
        }
    }

    /// <summary>
    /// Defines no transitions of its own and keeps only the presenter error handling of
    /// ConnectedBaseState.
    /// </summary>
    internal sealed class GotBasicsState : ConnectedBaseState
    {
        public GotBasicsState(Onboarding onboarding)
            : base(onboarding)
        {
        }
    }
}
