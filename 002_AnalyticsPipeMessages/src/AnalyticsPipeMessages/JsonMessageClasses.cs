using System;
using Newtonsoft.Json.Linq;
using FenriMex;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace AnalyticsPipeMessages
{
    public class MessageBase
    {
        public uint Unit_ID { get; set; }

        public MessageBase(JObject json)
        {
            // Read from the registry on every construction. The JSON argument is not used.
            Unit_ID = RegistryHelper.GetUnitIdFromRegistry();
        }

        public MessageBase()
        {
            Unit_ID = RegistryHelper.GetUnitIdFromRegistry();
        }
    }

    public class AdvancedSettingsEvent : MessageBase
    {
        //-------------------------------------------
        // Properties
        //-------------------------------------------
        public Setting_Value Cursor_Speed { get; set; }

        public Setting_Boolean Cursor_Centering { get; set; }

        public Setting_Value Vibration_Intensity { get; set; }

        public Setting_Boolean Time_Management_Vibration { get; set; }

        public Setting_Boolean Battery_Alert_Vibration { get; set; }

        public Setting_Boolean Start_SW_On_StartUp { get; set; }

        public AdvancedSetting_Version SW_Version { get; set; }

        public AdvancedSetting_Version FW_Version { get; set; }

        /// <summary>
        /// Private, like _open, so it is not among the public properties reported with the event.
        /// It only drives the opt-in and opt-out handling.
        /// </summary>
        private Setting_Boolean Collect_Anonymous_Data { get; set; }

        private bool _open { get; set; }

        /// <summary>
        /// Every key must be present with a value of the cast type, otherwise the explicit JToken
        /// casts throw.
        /// </summary>
        public AdvancedSettingsEvent(JObject json)
            : base(json)
        {
            Cursor_Speed = new Setting_Value((double)json["cursor_speed"]);
            Cursor_Centering = new Setting_Boolean((bool)json["cursor_centering"]);
            Vibration_Intensity = new Setting_Value((double)json["vibration_intensity"]);
            Time_Management_Vibration = new Setting_Boolean((bool)json["time_management_vibration"]);
            Battery_Alert_Vibration = new Setting_Boolean((bool)json["battery_alert_vibration"]);
            Start_SW_On_StartUp = new Setting_Boolean((bool)json["start_sw_on_startup"]);
            SW_Version = new AdvancedSetting_Version(json["sw_version"].ToString());
            FW_Version = new AdvancedSetting_Version(json["fw_version"].ToString());
            Collect_Anonymous_Data = new Setting_Boolean((bool)json["anonymous_data"]);
            _open = true;
        }

        public AdvancedSettingsEvent AdvancedSettingsClosed(JObject json)
        {
            Cursor_Speed.Settings_Exit((double)json["cursor_speed"]);
            Cursor_Centering.Settings_Exit((bool)json["cursor_centering"]);
            Vibration_Intensity.Settings_Exit((double)json["vibration_intensity"]);
            Time_Management_Vibration.Settings_Exit((bool)json["time_management_vibration"]);
            Battery_Alert_Vibration.Settings_Exit((bool)json["battery_alert_vibration"]);
            Start_SW_On_StartUp.Settings_Exit((bool)json["start_sw_on_startup"]);
            SW_Version.Settings_Exit(json["sw_version"].ToString());
            FW_Version.Settings_Exit(json["fw_version"].ToString());
            Collect_Anonymous_Data.Settings_Exit((bool)json["anonymous_data"]);
            _open = false;

            // On opt-in, the registry flag is set before the report is sent. On opt-out, the
            // report goes out while the flag still holds its old value; then the flag is cleared
            // and the process exits. Nothing below runs, and no settings event is returned.
            if (Collect_Anonymous_Data.Changed == true)
            {
                if (Collect_Anonymous_Data.New_Value == true)
                {
                    RegistryHelper.SetCollectAnonymousData(Collect_Anonymous_Data.New_Value);
                    SendOptInOutReport(Collect_Anonymous_Data.New_Value);
                }
                else
                {
                    SendOptInOutReport(Collect_Anonymous_Data.New_Value);
                    RegistryHelper.SetCollectAnonymousData(Collect_Anonymous_Data.New_Value);
                    System.Environment.Exit(0);
                }
            }

            // Start_SW_On_StartUp and Collect_Anonymous_Data are not checked, so a change to only
            // those returns null. Numeric settings are compared exactly.
            if ((Cursor_Speed.Delta == 0 &&
                Cursor_Centering.Changed == false &&
                Vibration_Intensity.Delta == 0 &&
                Time_Management_Vibration.Changed == false &&
                Battery_Alert_Vibration.Changed == false &&
                SW_Version.Changed == false &&
                FW_Version.Changed == false))
            {
                return null;
            }

            return this;
        }

        public bool IsOpen()
        {
            return _open;
        }


        private void SendOptInOutReport(bool optedIn)
        {
            if (optedIn == true)
            {
                GarvoNor.NamedPipeAppToAnalyticsService.SendEventToDeskMetrics(EventNamesEnum.Opted_In.ToString(), new UserOpted());
            }
            else
            {
                GarvoNor.NamedPipeAppToAnalyticsService.SendEventToDeskMetrics(EventNamesEnum.Opted_Out.ToString(), new UserOpted());
            }

        }
    }
    //------------------------------------------------------------------
    // UserOpted - Sends OptIn or OptOut.
    //------------------------------------------------------------------
    public class UserOpted : MessageBase
    {
        public UserOpted()
            : base()
        {
            return;
        }
    }



    //------------------------------------------------------
    // Battery Alert event
    //------------------------------------------------------
    public class BatteryAlertEvent : MessageBase
    {
        public uint Charge_Level { get; set; }

        private bool _popup { get; set; }

        public BatteryAlertEvent(JObject json)
            : base(json)
        {
            // A missing key converts to 0 or false. A negative charge level throws
            // OverflowException.
            Charge_Level = Convert.ToUInt32(json["charge_level"]);
            _popup = Convert.ToBoolean(json["popup"]);
        }

        public bool IsPopup()
        {
            return _popup;
        }
    }

    /// <summary>
    /// This is the presentation event.  It holds all of the important parts of a presentation.  At the end
    /// of a presentation, we write this event to Analytics.
    /// </summary>
    public class PresentationEvent : MessageBase
    {
        //--------------------------------------------------------
        // Properties that get serialized to Json, then sent
        //--------------------------------------------------------

        /// <summary>
        /// This is not what we would normally think of as a product.  It is really the software being presented with, i.e. PowerPoint, Firefox, etc. 
        /// </summary>
        public string Presentation_SW { get; set; }

        /// <summary>
        /// Presentation length in seconds.
        /// </summary>
        public double Presentation_Duration { get; set; }

        /// <summary>
        /// Number of screens being projected onto.
        /// </summary>
        public int Screen_Count { get; set; }

        /// <summary>
        /// This has the x and y dimensions of each screen
        /// </summary>
        public List<Screen> Screens { get; set; } // set to list of screen dimensions

        /// <summary>
        /// Time spent in seconds using the spotlight.  This is the duration, not the count.
        /// </summary>
        public double Spotlight_Duration { get; set; }

        /// <summary>
        /// Time spent in seconds using the magnification
        /// </summary>
        public double Magnify_Duration { get; set; }                        //seconds

        /// <summary>
        /// Time spent in seconds using the circle
        /// </summary>
        public double Circle_Duration { get; set; }    // seconds

        /// <summary>
        /// These four are raw key-down counts. PresentationProcessor.PresentationEnded halves them
        /// before sending.
        /// </summary>
        public int HoldNext_Action_Count { get; set; }

        public int HoldBack_Action_Count { get; set; }
        public int Left_Click_Count { get; set; }

        public int Double_Left_Click_Count { get; set; }
        
        public BatteryAlertEnum Battery_Alert { get; set; }

        //-------------------------------------------------------------------------
        // Private properties
        //-------------------------------------------------------------------------
        private DateTime _keyDownTime { get; set; }

        /// <summary>
        /// The id of the control.  Interesting that it's the same enum that is in the communications file...
        /// </summary>
        private ControlId _keyDownID { get; set; }

        /// <summary>
        /// When the user keys down to highlight something, this indicates what control is being highlighted; spotlight, magnifier, or circle.
        /// </summary>
        private CursorEnumFromManager _currHighlight { get; set; }

        private DateTime _presentationStartTime { get; set; }

        #region constructor and important class functions
        //-----------------------------------------------------------------
        // Things to do during a presentation -- constructor, setting status, etc.
        //-----------------------------------------------------------------
        public PresentationEvent(JObject json)
            : base(json)
        {
            // Required. A missing key throws on ToString.
            Presentation_SW = json["presentation_application"].ToString(); //NOTE, THIS IS NOT THE SAME AS THE Presentation_SW in App_Settings.
            HoldNext_Action_Count = 0;
            HoldBack_Action_Count = 0;
            Battery_Alert = BatteryAlertEnum.None;

            
            // deserialize into a list
            Screens = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Screen>>(json["screens"].ToString());

            // An empty screens array gives 0. Each entry is built through Screen's constructor.
            Screen_Count = Screens.Count;
            _presentationStartTime = DateTime.Now;
        }



        /// <summary>
        /// Keeps track of a Keystroke event on Analytics when a presentation message is started.  We need to do this so that we 
        /// know how many times a certain action was taken.
        /// </summary>
        /// <param name="cntrlID"></param>
        public void KeyDown(ControlId cntrlID)
        {
            // Counters go up on key-down only. A Pointer key-down starts a timing, and a second
            // one before the key-up restarts it. Arrow keys and ids not listed are ignored.
            switch (cntrlID)
            {
                case ControlId.HoldNext:
                    HoldNext_Action_Count += 1;
                    break;
                case ControlId.HoldBack:
                    HoldBack_Action_Count += 1;
                    break;
                case ControlId.LeftClick:
                    Left_Click_Count += 1;
                    break;
                case ControlId.DoubleLeftClick:
                    Double_Left_Click_Count += 1;
                    break;
                case ControlId.Pointer:
                    _keyDownID = cntrlID;
                    _keyDownTime = DateTime.Now;
                    break;
                case ControlId.RightArrow:
                case ControlId.LeftArrow:
                    break;
            }
        }

        public void KeyUp(ControlId cntrlID)
        {
            // We need to make sure the the keydown was on a pointer up event, and set the value, because we're tracking duration, not just instance count
            try
            {
                // The switch is on the stored key-down id, not on the released one, so any key-up
                // after a Pointer key-down ends that timing. Example: down at 10:00:00.0 and up at
                // 10:00:03.5 adds 3.5 seconds to the highlight set in between.
                switch (_keyDownID)
                {
                    // After a timed press the highlight returns to Undefined, which
                    // SetCurrHighlight requires before it accepts the next value.
                    case ControlId.Pointer:
                        // This sets the Circle, Spotlight or Magnify on the down key
                        switch (_currHighlight)
                        {
                            case CursorEnumFromManager.Undefined:
                                GarlanixTrace.TraceError("[Error][Analytics]Error in the cursor setting. The current highlight is 0 (null)");
                                return;
                            case CursorEnumFromManager.Circle:
                                Circle_Duration += (DateTime.Now - _keyDownTime).TotalSeconds;
                                break;
                            case CursorEnumFromManager.Magnify:
                                Magnify_Duration += (DateTime.Now - _keyDownTime).TotalSeconds;
                                break;
                            case CursorEnumFromManager.Spotlight:
                                Spotlight_Duration += (DateTime.Now - _keyDownTime).TotalSeconds;
                                break;
                            // A value outside the three highlights adds no duration.
                            default:
                                break;
                        }

                        // Set the current highlight to none - should be unnessisary
                        _currHighlight = CursorEnumFromManager.Undefined;
                        break;
                    case ControlId.Cursor:
                    case ControlId.LeftClick:
                    case ControlId.RightArrow:
                    case ControlId.HoldNext:
                    case ControlId.LeftArrow:
                    case ControlId.HoldBack:
                        // we don't care about these, because they're accounted for above in the KeyDown()
                        // message.   It doesn't make sense to calc a about from the DateTime.Now - _keyDownTime, because
                        // in these cases, the key down and key up are pretty much in the same instant.
                        GarlanixTrace.TraceInformation("[Analytics] Received a key up keystroke {0} that was a short press. Don't need to do anything...", cntrlID);
                        break;
                    default:
                        break;
                }

                // Cleared after each key-up, so a later key-up can't add the same time again.
                _keyDownID = ControlId.None;
            }
            catch (Exception e)
            {
                GarlanixTrace.TraceWarning("[Analytics] Received a keystroke {0} that was unrecognized. Error message: {1}", cntrlID, e.ToString());
            }
        }

        /// <summary>
        /// Handles the cursor setting event from the ICommand, so we can know what the user is highlighting.
        /// This is used to set Circle_Duration, Magnify_Duration, Spotlight_Duration, which copies the Count.  The key down event
        /// is not the same thing as the KeyUp, so we pass the setting in as an int, but we really send in the ICommand enum.
        /// </summary>
        /// <param name="managerIntForCursor"></param>
        public void SetCurrHighlight(int managerIntForCursor)
        {
            // Only the first value set per press is kept. Later ones are rejected until the key-up
            // resets the highlight.
            if (_currHighlight != CursorEnumFromManager.Undefined)
            {
                // This should never happen
                GarlanixTrace.TraceError("[Error][Analytics] Error in the cursor setting. The curr highlight has a value. It should not!");
                return;
            }
            // Cast without a range check. An unknown value adds no duration at key-up.
            _currHighlight = (CursorEnumFromManager)managerIntForCursor;
        }

        /// <summary>
        /// Now that the presentation is over, we have the _startTime and _endTime, so we can calc the _duration.
        /// </summary>
        public void SetDuration()
        {
            // Seconds since construction: 45 minutes gives 2700.
            Presentation_Duration = (DateTime.Now - _presentationStartTime).TotalSeconds;
        }
    }
    #endregion

    #region TimerEvent (from the OHM container) and PresentationEvent (from PureTech.exe via NamedPipes
    //------------------------------------------------------
    // Timer event
    //------------------------------------------------------
    /// <summary>
    /// Handles the timer event
    /// </summary>
    public class TimerEvent : MessageBase
    {
        public TimerActionsEnum Timer_Window_Action { get; set; }

        public TimerEvent(JObject json)
            : base(json)
        {
            // Enum.Parse throws on a name outside TimerActionsEnum, and a missing key throws on
            // ToString.
            Timer_Window_Action = (TimerActionsEnum)Enum.Parse(typeof(TimerActionsEnum), json["timer_event"].ToString());
        }
    }


    //------------------------------------------------------
    // Highlight selection event - Spotlight, Magnifier, Circle
    //------------------------------------------------------
    /// <summary>
    /// Handles the highlight group in active settings (spotlight, magnifier, circle)
    /// </summary>
    public class HighlightSelection : MessageBase
    {
        // Spotlight
        public Setting_Boolean Spotlight_On { get; set; }

        public Setting_Boolean Spotlight_Cursor_On { get; set; }

        public Setting_Value Spotlight_Size { get; set; }
        // Magnifier
        public Setting_Boolean Magnifier_On { get; set; }

        public Setting_Boolean Magnifier_Cursor_On { get; set; }

        public Setting_Value Magnifier_Size { get; set; }
        // Circle
        public Setting_Boolean Circle_On { get; set; }

        public Setting_Boolean Circle_Cursor_On { get; set; }

        public Setting_Value Circle_Size { get; set; }

        /// <summary>
        /// Each group object must exist. A missing leaf converts to false or 0 instead of throwing.
        /// </summary>
        public HighlightSelection(JObject json)
            : base(json)
        {
            // Spotlight
            Spotlight_On = new Setting_Boolean(Convert.ToBoolean(json["spotlight"]["active"]));
            Spotlight_Cursor_On = new Setting_Boolean(Convert.ToBoolean(json["spotlight"]["cursor_on"]));
            Spotlight_Size = new Setting_Value(Convert.ToDouble(json["spotlight"]["size"]));
            // Magnifier
            Magnifier_On = new Setting_Boolean(Convert.ToBoolean(json["magnify"]["active"]));
            Magnifier_Cursor_On = new Setting_Boolean(Convert.ToBoolean(json["magnify"]["cursor_on"]));
            Magnifier_Size = new Setting_Value(Convert.ToDouble(json["magnify"]["size"]));
            // Circle
            Circle_On = new Setting_Boolean(Convert.ToBoolean(json["circle"]["active"]));
            Circle_Cursor_On = new Setting_Boolean(Convert.ToBoolean(json["circle"]["cursor_on"]));
            Circle_Size = new Setting_Value(Convert.ToDouble(json["circle"]["size"]));
        }

        /// <summary>
        /// Reads the same keys as the constructor, so each setting's Changed or Delta compares the
        /// exit value against the open value.
        /// </summary>
        public void Selection_Exit(JObject json)
        {
            // Spotlight
            Spotlight_On.Settings_Exit(Convert.ToBoolean(json["spotlight"]["active"]));
            Spotlight_Cursor_On.Settings_Exit(Convert.ToBoolean(json["spotlight"]["cursor_on"]));
            Spotlight_Size.Settings_Exit(Convert.ToDouble(json["spotlight"]["size"]));
            // Magnifier
            Magnifier_On.Settings_Exit(Convert.ToBoolean(json["magnify"]["active"]));
            Magnifier_Cursor_On.Settings_Exit(Convert.ToBoolean(json["magnify"]["cursor_on"]));
            Magnifier_Size.Settings_Exit(Convert.ToDouble(json["magnify"]["size"]));
            // Circle
            Circle_On.Settings_Exit(Convert.ToBoolean(json["circle"]["active"]));
            Circle_Cursor_On.Settings_Exit(Convert.ToBoolean(json["circle"]["cursor_on"]));
            Circle_Size.Settings_Exit(Convert.ToDouble(json["circle"]["size"]));
        }
    }


    //------------------------------------------------------
    // Timer selection event - Presentation Timer
    //------------------------------------------------------
    /// <summary>
    /// Handles the timer group in active settings.  (When in a running presentation with a presenter
    /// timer enabled, this is what gets selected when we press rewind and fast forward to move that timer
    /// around.  Most of this timer information was already handled in the PresentationEvent, i.e. Timer events.
    /// </summary>
    public class TimerSelection : MessageBase
    {
        public TimerEnum Previous_Timer_Value { get; set; }

        public TimerEnum New_Timer_Value { get; set; }

        public TimerSelection(JObject json)
            : base(json)
        {
            // Fixed at open. New_Timer_Value keeps the enum's zero value until Selection_Exit
            // runs.
            Previous_Timer_Value = (TimerEnum)Enum.Parse(typeof(TimerEnum), json["previous_value"].ToString());
        }

        public void Selection_Exit(JObject json)
        {
            New_Timer_Value = (TimerEnum)Enum.Parse(typeof(TimerEnum), json["new_value"].ToString());
        }
    }


    //------------------------------------------------------
    // Custom Action selection event
    //------------------------------------------------------
    /// <summary>
    /// Handles the custom action (Hold button) group in active settings.
    /// </summary>
    public class CustomActionSelection : MessageBase
    {
        public HoldNextEnum Previous_CustomAction_Value { get; set; }

        public HoldNextEnum New_CustomAction_Value { get; set; }

        public CustomActionSelection(JObject json)
            : base(json)
        {
            // Fixed at open. New_CustomAction_Value keeps the enum's zero value until
            // Selection_Exit runs.
            Previous_CustomAction_Value = (HoldNextEnum)Enum.Parse(typeof(HoldNextEnum), json["previous_value"].ToString());
        }

        public void Selection_Exit(JObject json)
        {
            New_CustomAction_Value = (HoldNextEnum)Enum.Parse(typeof(HoldNextEnum), json["new_value"].ToString());
        }
    }

    #endregion

    //------------------------------------------------------
    // Onboarding event
    //------------------------------------------------------
    public class OnboardingClosed : MessageBase
    {
        public string Onboarding_State { get; set; }

        public OnboardingClosed(JObject json)
            : base(json)
        {
            Onboarding_State = json["onboarding_state"].ToString();

            // Keeps the text after the first dot: "A.B" gives "B" and "A.B.C" gives "B.C". With no
            // dot, IndexOf returns -1 and the whole string is kept.
            Onboarding_State
                = Onboarding_State.Substring(Onboarding_State.IndexOf(".") + 1);
        }
    }

    //------------------------------------------------------
    // usb connection event
    //------------------------------------------------------
    public class ConnectionFailure : MessageBase
    {
        public string Failure_Reason { get; set; }

        public ConnectionFailure(JObject json)
            : base(json)
        {
            Failure_Reason = json["connection_failure_type"].ToString();
        }
    }

    //------------------------------------------------------
    // device arrived event
    //------------------------------------------------------
    public class DeviceArrived : MessageBase
    {
        public string Connectivity_Type { get; set; }
        public BatteryStatus Battery_Status { get; set; }
        public string Pairing_Type { get; set; }
        public int Charge_Level { get; set; }

        public DeviceArrived(JObject json)
            : base(json)
        {
            Connectivity_Type = json["connectivity_type"].ToString();
            Battery_Status = (BatteryStatus)Enum.Parse(typeof(BatteryStatus), json["battery_status"].ToString());
            Pairing_Type = json["pairing_method"].ToString();
            // A missing charge_level converts to 0.
            Charge_Level = Convert.ToInt32(json["charge_level"]);
        }

        public bool Matches(DeviceArrived other)
        {
            if (other.Connectivity_Type == this.Connectivity_Type
                && other.Pairing_Type == this.Pairing_Type)
            {
                return true;
            }
            return false;
        }
    }

    //------------------------------------------------------
    // DFU Failed event
    //------------------------------------------------------
    public class DFUFailed : MessageBase
    {
        public Int32 Error_Code { get; set; }

        public DFUFailed(JObject json)
            : base(json)
        {
            // A missing dfu_error_code converts to 0.
            Error_Code = Convert.ToInt32(json["dfu_error_code"]);
        }
    }

    //------------------------------------------------------
    // Boolean setting changed
    //------------------------------------------------------
    /// <summary>
    /// Builds the Setting_Boolean object.  This gets populated when the App_Settings object is created.
    /// </summary>
    public class Setting_Boolean
    {
        /// <summary>
        /// New_Value and Changed stay false until Settings_Exit runs. Calling it again recompares
        /// against the same Previous_Value.
        /// </summary>
        public bool Previous_Value { get; set; }  // set in the constructor

        public bool New_Value { get; set; }

        public bool Changed { get; set; }

        public Setting_Boolean(bool value)
        {
            Previous_Value = value;
        }

        public void Settings_Exit(bool value)
        {
            New_Value = value;

            Changed = (Previous_Value == New_Value) ? false : true;
        }

    }
    //------------------------------------------------------
    // Double setting changed
    //------------------------------------------------------
    /// <summary>
    /// Builds the Setting_Value object. This gets populated when the App_Settings object is created.
    /// </summary>
    public class Setting_Value
    {
        public double Previous_Value { get; set; }

        public double New_Value { get; set; }

        public double Delta { get; set; }

        public Setting_Value(double value)
        {
            Previous_Value = value;
        }

        public void Settings_Exit(double value)
        {
            New_Value = value;
            // Signed: 3 to 5 gives 2, and 5 to 3 gives -2. Values are compared exactly, so even a
            // tiny change is nonzero.
            Delta = (New_Value != Previous_Value) ? (New_Value - Previous_Value) : 0;
        }
    }
    //------------------------------------------------------
    // Version setting changed
    //------------------------------------------------------
    /// <summary>
    /// Builds the string version values for App_Settings-- software version and firmware
    /// version.
    /// </summary>
    public class AdvancedSetting_Version
    {
        public string Previous_Value { get; set; }

        public string New_Value { get; set; }

        public bool Changed { get; set; }

        public AdvancedSetting_Version(string value)
        {
            Previous_Value = value;
        }

        public void Settings_Exit(string value)
        {
            New_Value = value;
            // String == is an ordinal, case-sensitive comparison, so "1.0" to "1.00" counts as a
            // change. Null on both sides counts as unchanged.
            Changed = (Previous_Value == New_Value) ? false : true;

        }
    }

    /// <summary>
    /// The DischargeTime is action in the ChargeProcessor already
    /// </summary>
    public class DischargeTime
    {
        /// <summary>
        /// In hours, as ChargeProcessor computes it.
        /// </summary>
        public double Duration { get; set; }

        public DischargeTime(double duration)
        {
            Duration = duration;
        }
    }

    public class Screen
    {
        public int Width { get; set; }
        public int Height { get; set; }

        /// <summary>
        /// Json.NET builds Screen through this constructor, matching the JSON names width and
        /// height to the parameters without regard to case. A missing one becomes 0.
        /// </summary>
        public Screen(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }
}
