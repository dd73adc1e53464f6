/*
 * Each static processor keeps one current analytics object, built when a settings window opens or
 * a presentation starts, and consults it again when the window closes or the presentation ends. At
 * close, the JSON is compared with the values captured at open, and the processor returns the
 * object only when something tracked changed, otherwise null. Presentations differ: keystrokes and
 * highlight durations accumulate on the current PresentationEvent, which is sent directly when it
 * ends. Opening again replaces the stored object, so the closing call must follow its matching
 * opening call.
 */
using System;
using System.Linq;
using System.Diagnostics;
using AnalyticsPipeMessages;
using Newtonsoft.Json.Linq;
using FenriMex;
using Microsoft.Win32;

// These are the methods that receive the named pipe message, and then format it for the DeskMetrics code:
namespace GarvoNor
{
    public static class PresentationProcessor
    {
        //---------------------------------------------------------------------
        // Advanced Settings (App_Settings) property window
        //---------------------------------------------------------------------

        private static AdvancedSettingsEvent _currentAdvancedSettings { get; set; }
        /// <summary>
        /// An opening call (closing false) snapshots the settings and returns null. A closing call
        /// returns a result only when a snapshot exists and is still open, so a repeated close, or
        /// a close with no open, yields null.
        /// </summary>
        public static object ProcessAdvancedSettingsEvent(JObject json, bool closing)
        {
            if (closing)
            {
                if (_currentAdvancedSettings == null)
                {
                    return null;
                }
                else if (_currentAdvancedSettings.IsOpen())
                {
                    // AdvancedSettingsClosed marks the snapshot closed, returns null when no
                    // reported setting changed, and ends the whole process when anonymous data
                    // collection was switched off.
                    return _currentAdvancedSettings.AdvancedSettingsClosed(json);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                _currentAdvancedSettings = new AdvancedSettingsEvent(json);
            }
            return null;
        }



        //-----------------------------------------------------------------
        // Presentations
        //-----------------------------------------------------------------
        private static PresentationEvent _currPresentation { get; set; }
        /// <summary>
        /// Any presentation already in progress is replaced without being sent.
        /// </summary>
        public static void PresentationStarted(JObject json)
        {
            _currPresentation = new PresentationEvent(json);
        }

        public static void KeystrokeReceived(JObject json)
        {
            if (_currPresentation != null)
            {
                // Enum.Parse throws if control_id is not a ControlId name; is_start picks KeyDown
                // for the press and KeyUp for the release.
                ControlId cntrlID = (ControlId)Enum.Parse(typeof(ControlId), json["control_id"].ToString());
                if ((bool)json["is_start"])
                    _currPresentation.KeyDown(cntrlID);
                else
                    _currPresentation.KeyUp(cntrlID);
            }
            else
            {
                GarlanixTrace.TraceWarning("[Analytics] Keystroke received NOT during a presentation.");
            }
        }

        /// <summary>
        /// Keeps track of what the current highlight is; outside a presentation it is ignored
        /// </summary>
        /// <param name="cursorStatus"></param>
        public static void CursorSet(int cursorStatus)
        {
            // SetCurrHighlight refuses a new highlight while one is still set; KeyUp after a
            // Pointer press clears it.
            _currPresentation?.SetCurrHighlight(cursorStatus);
        }

        /// <summary>
        /// Presentation ended, so we will announce it, then set _currPresentation back to null
        /// </summary>
        public static void PresentationEnded()
        {
            // PresentationEnded needs a running presentation, because _currPresentation is
            // dereferenced without a null check.
            _currPresentation.SetDuration();
            // Each count is halved and rounded with Math.Round's default round-half-to-even rule,
            // so 5 becomes 2 (2.5), 3 becomes 2 (1.5) and 1 becomes 0.
            _currPresentation.HoldBack_Action_Count = (int)Math.Round(_currPresentation.HoldBack_Action_Count / 2d);
            _currPresentation.Left_Click_Count = (int)Math.Round(_currPresentation.Left_Click_Count / 2d);
            _currPresentation.Double_Left_Click_Count = (int)Math.Round(_currPresentation.Double_Left_Click_Count / 2d);
            _currPresentation.HoldNext_Action_Count = (int)Math.Round(_currPresentation.HoldNext_Action_Count / 2d);
            GarvoNor.NamedPipeAppToAnalyticsService.SendEventToDeskMetrics(EventNamesEnum.Presentation.ToString(), _currPresentation);
            // Clearing the field makes IsPresentationRunning false, so later keystrokes log a
            // warning and CursorSet does nothing.
            _currPresentation = null;
        }

        public static bool IsPresentationRunning()
        {
            if (_currPresentation != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns whether the alert was attached to a presentation. A later alert in the same
        /// presentation overwrites the earlier kind.
        /// </summary>
        public static bool BatteryAlert(bool popup)
        {
            if (IsPresentationRunning())
            {
                _currPresentation.Battery_Alert = popup ? BatteryAlertEnum.Battery_Alert_Vibration_And_Popup : BatteryAlertEnum.Battery_Alert_Vibration;
                return true;
            }
            return false;
        }
    }


    //------------------------------------------------------------
    // Charging
    //------------------------------------------------------------
    public static class ChargeProcessor
    {
        /// <summary>
        /// DateTime.MinValue marks that no discharge period is being timed.
        /// </summary>
        private static DateTime _dischargeStarted { get; set; }
        private static double _tempHours { get; set; }

        static ChargeProcessor()
        {
            _dischargeStarted = DateTime.MinValue;
        }

        /// <summary>
        /// A Discharging event stamps the start and returns null; a repeated Discharging restarts
        /// the timer. Any other charging event after a stamp returns the elapsed hours and resets
        /// the stamp, so an event 90 minutes after discharge began yields 1.5. Without a stamp, the
        /// result is null.
        /// </summary>
        public static DischargeTime Process(JObject json)
        {
            ChargingEnum cEvent = (ChargingEnum)Enum.Parse(typeof(ChargingEnum), json["charging_event"].ToString());
            if (cEvent == ChargingEnum.Discharging)
            {
                _dischargeStarted = DateTime.Now;
            }
            else if (_dischargeStarted != DateTime.MinValue)
            {
                _tempHours = (DateTime.Now - _dischargeStarted).TotalHours;
                _dischargeStarted = DateTime.MinValue;
                return new DischargeTime(_tempHours);
            }
            return null;
        }
    }

    //------------------------------------------------------------
    // HighlightSelection
    //------------------------------------------------------------
    /// <summary>
    /// Items from Active_Settings that deal with Spotlight, Magnifier, and Circle.
    /// </summary>
    public static class ActiveSettings_Pointer_Processor
    {
        private static HighlightSelection _currHighlightSelectionEvent { get; set; }
        public static void ActiveSettingOpened(JObject json)
        {
            _currHighlightSelectionEvent = new HighlightSelection(json);
        }

        /// <summary>
        /// Must follow ActiveSettingOpened, since the stored selection is used without a null
        /// check. Returns the selection if any of the nine spotlight, magnifier or circle values
        /// changed.
        /// </summary>
        public static HighlightSelection ActiveSettingClosed(JObject json)
        {
            _currHighlightSelectionEvent.Selection_Exit(json);
            
            // Setting_Value sets Delta to exactly 0 when the sizes are equal, so a nonzero Delta
            // means that size moved.
            if (_currHighlightSelectionEvent.Circle_Cursor_On.Changed == true ||
                _currHighlightSelectionEvent.Circle_On.Changed == true ||
                _currHighlightSelectionEvent.Circle_Size.Delta != 0 ||
                _currHighlightSelectionEvent.Magnifier_Cursor_On.Changed == true ||
                _currHighlightSelectionEvent.Magnifier_On.Changed == true ||
                _currHighlightSelectionEvent.Magnifier_Size.Delta != 0 ||
                _currHighlightSelectionEvent.Spotlight_Cursor_On.Changed == true ||
                _currHighlightSelectionEvent.Spotlight_On.Changed == true ||
                _currHighlightSelectionEvent.Spotlight_Size.Delta != 0)
            {
                return _currHighlightSelectionEvent;
            }

            GarlanixTrace.TraceInformation("[Analytics] No change in values for ActiveSettingsSelection");
            return null;
        }
    }


    //------------------------------------------------------------
    // TimerSelection
    //------------------------------------------------------------
    /// <summary>
    /// Items from Active_Settings that deal with the timers.
    /// </summary>
    public static class ActiveSettings_Timer_Processor
    {
        private static TimerSelection _currTimerSelectionEvent { get; set; }
        public static void ActiveSettingOpened(JObject json)
        {
            _currTimerSelectionEvent = new TimerSelection(json);
        }

        /// <summary>
        /// Must follow ActiveSettingOpened; reports the selection only when the new timer value
        /// differs from the one captured at open.
        /// </summary>
        public static TimerSelection ActiveSettingClosed(JObject json)
        {
            _currTimerSelectionEvent.Selection_Exit(json);
            
            if (_currTimerSelectionEvent.New_Timer_Value != _currTimerSelectionEvent.Previous_Timer_Value)
            {
                return _currTimerSelectionEvent;
            }
            else
            {
                GarlanixTrace.TraceInformation("[Analytics] No change in values for TimerSelection");
                return null;
            }
        }
    }


    //------------------------------------------------------------
    // HoldButtonSelection
    //------------------------------------------------------------
    /// <summary>
    /// Items from Active_Settings that deal with the HoldButtons.
    /// </summary>
    public static class ActiveSettings_HoldButton_Processor
    {
        private static CustomActionSelection _currCustomActionSelectionEvent { get; set; }

        /// <summary>
        /// Set on each open so the caller can choose the event name for the selection that
        /// HoldButtonClosed returns.
        /// </summary>
        public static EventNamesEnum _currCustomAction { get; set; }
        
        public static void HoldButtonOpened(JObject json, bool isHoldNext)
        {
            _currCustomActionSelectionEvent = new CustomActionSelection(json);
            // Hold-next selections report HoldNext_Action_Changed, and hold-back selections
            // HoldBack_Action_Changed.
            _currCustomAction = isHoldNext ? EventNamesEnum.HoldNext_Action_Changed : EventNamesEnum.HoldBack_Action_Changed;
        }

        /// <summary>
        /// Must follow HoldButtonOpened; returns the selection only when the new custom action
        /// differs from the previous one.
        /// </summary>
        public static CustomActionSelection HoldButtonClosed(JObject json)
        {
            _currCustomActionSelectionEvent.Selection_Exit(json);

            if (_currCustomActionSelectionEvent.New_CustomAction_Value != _currCustomActionSelectionEvent.Previous_CustomAction_Value)
            {
                return _currCustomActionSelectionEvent;
            }
            else
            {
                GarlanixTrace.TraceInformation("[Analytics] No change in values for CustomActionSelection");
                return null;
            }
        }
    }

    //-----------------------------------------------------------------
    // The status from the device
    //-----------------------------------------------------------------
    public static class Device_Arrival_Processor
    {
        private static DeviceArrived _previousArrival { get; set; }

        /// <summary>
        /// The first arrival is stored and always returned. Later arrivals are compared only with
        /// that first stored one, because _previousArrival is never reassigned afterwards. Such an
        /// arrival is returned only when its connectivity or pairing type differs. Battery status
        /// and charge level are not compared, so a matching arrival yields null even if they
        /// changed.
        /// </summary>
        public static DeviceArrived DeviceArrived(JObject json)
        {
            DeviceArrived da = new DeviceArrived(json);
            if (_previousArrival == null)
            {
                _previousArrival = da;
                return da;
            }
            else
            {
                if (_previousArrival.Matches(da))
                {
                    return null;
                }
                else
                {
                    return da;
                }

            }
        }
    }
}
