/*
 * Supplies the numbers and strings for analytics messages: message ids, small codes for timer and
 * charging events, and constant JSON field names. The ids run consecutively from 2000, so each
 * member's position sets its value. The field names are plain lowercase snake_case strings.
 */
namespace UIToAnalytics
{
    /// <summary>
    /// Starts at 2000 so analytics ids stay clear of PipeMessages values; each later member is one
    /// more, e.g. KEYSTROKE is 2006 and CURSOR_STATUS is 2020, the values the analytics
    /// service's AnalyticsPipeMessageIDs give.
    /// </summary>
    public enum AnalyticsPipeMessageIDs : uint
    {
        WM_APP = 2000,
        ADVANCED_SETTINGS_OPENED,
        ADVANCED_SETTINGS_CLOSED,
        BATTERY_ALERT,
        PRESENTATION_STARTED,
        PRESENTATION_ENDED,
        KEYSTROKE,
        TIMER_EVENT,
        CHARGING_EVENT,

        /// <summary>
        /// The highlight-settings-opened id is 2009; this group of seven ends with
        /// HOLD_BUTTON_CLOSED at 2015.
        /// </summary>
        ACTIVE_SETTINGS_HIGHLIGHT_OPENED,
        ACTIVE_SETTINGS_HIGHLIGHT_CLOSED,
        ACTIVE_SETTINGS_TIMER_OPENED,
        ACTIVE_SETTINGS_TIMER_CLOSED,
        ACTIVE_SETTINGS_HOLD_NEXT_OPENED,
        ACTIVE_SETTINGS_HOLD_BACK_OPENED,
        ACTIVE_SETTINGS_HOLD_BUTTON_CLOSED,
        ONBOARDING_CLOSED,

        /// <summary>
        /// Continues from ONBOARDING_CLOSED 2016, so CONNECTION_FAILURE is 2017.
        /// </summary>
        CONNECTION_FAILURE,
        /// <summary>
        /// DEVICE_ARRIVED is 2018 and DFU_FAILED is 2019.
        /// </summary>
        DEVICE_ARRIVED,
        DFU_FAILED,
        CURSOR_STATUS
    }

    /// <summary>
    /// Full_Screen is 0, Reset is 1 and Closed is 2; the enum is int-based like ChargingEvents.
    /// </summary>
    public enum TimerEvents
    {
        Full_Screen = 0,
        Reset,
        Closed
    }

    public enum ChargingEvents
    {
        /// <summary>
        /// Explicit 0 and 1 keep these values fixed even if the members are reordered.
        /// </summary>
        Charging = 0,
        Discharging = 1
    }

    /// <summary>
    /// C# const strings are copied into every compiled caller, so changing one requires the callers
    /// to be rebuilt before they see the new key.
    /// </summary>
    public static class JSONStrings 
    {
        
        public const string s_JSON_IPC_FIELD_ID = "id";
        public const string s_JSON_IPC_FIELD_UNIT_ID = "unit_id";


        /// <summary>
        /// A generic value key, followed by device setting names such as cursor speed and the
        /// vibration options.
        /// </summary>
        public const string s_JSON_IPC_VALUE                     = "value";
        public const string s_JSON_IPC_CURSOR_SPEED              = "cursor_speed";
        public const string s_JSON_IPC_CURSOR_CENTERING          = "cursor_centering";
        public const string s_JSON_IPC_VIBRATION_INTENSITY       = "vibration_intensity";
        public const string s_JSON_IPC_TIME_MANAGEMENT_VIBRATION = "time_management_vibration";
        public const string s_JSON_IPC_BATTERY_ALERT_VIBRATION   = "battery_alert_vibration";
        public const string s_JSON_IPC_CONNECTION_ALERT_VIBRATION =  "connection_alert_vibration";
        public const string s_JSON_IPC_START_SW_ON_STARTUP       = "start_sw_on_startup";
        public const string s_JSON_IPC_SW_VERSION                = "sw_version";
        public const string s_JSON_IPC_FW_VERSION                = "fw_version";
        public const string s_JSON_IPC_ANONYMOUS_DATA            = "anonymous_data";
        /// <summary>
        /// previous_value and new_value form a before-and-after pair for a change, as previous_size
        /// and new_size do for sizes.
        /// </summary>
        public const string s_JSON_IPC_PREVIOUS_VALUE            = "previous_value";
        public const string s_JSON_IPC_NEW_VALUE                 = "new_value";
        public const string s_JSON_IPC_PRESENTATION_APPLICATION  = "presentation_application";
        /// <summary>
        /// The KEYSTROKE part appears only in the constant names; the keys themselves are
        /// control_id and is_start.
        /// </summary>
        public const string s_JSON_IPC_KEYSTROKE_CONTROL_ID      = "control_id";
        public const string s_JSON_IPC_KEYSTROKE_IS_START        = "is_start";
        public const string s_JSON_IPC_RESOLUTION                = "resolution";
        public const string s_JSON_IPC_SCREENS                   = "screens";
        public const string s_JSON_IPC_SCREEN_COUNT              = "screen_count";
        public const string s_JSON_IPC_CONFIGURATION             = "configuration";
        public const string s_JSON_IPC_CURSOR_STATUS             = "cursor_status";
        public const string s_JSON_IPC_PREVIOUS_SIZE             = "previous_size";
        public const string s_JSON_IPC_NEW_SIZE                  = "new_size";
        /// <summary>
        /// Pointer modes are keyed as spotlight, magnifier and circle; the constant names say
        /// POINTER but the strings do not.
        /// </summary>
        public const string s_JSON_IPC_POINTER_SPOTLIGHT         = "spotlight";
        public const string s_JSON_IPC_POINTER_MAGNIFIER         = "magnifier";
        public const string s_JSON_IPC_POINTER_CIRCLE            = "circle";
        /// <summary>
        /// active, cursor_on and size line up by name with IHighlightOption's IsActive, ShowCursor
        /// and Size.
        /// </summary>
        public const string s_JSON_IPC_SETTING_ACTIVE            = "active";
        public const string s_JSON_IPC_SETTING_CURSOR_ON         = "cursor_on";
        public const string s_JSON_IPC_SETTING_SIZE              = "size";
        /// <summary>
        /// Keys for the timer and charging event codes, worded like the TimerEvents and
        /// ChargingEvents enums.
        /// </summary>
        public const string s_JSON_IPC_TIMER_EVENT               = "timer_event";
        public const string s_JSON_IPC_CHARGING_EVENT            = "charging_event";
        public const string s_JSON_IPC_ONBOARDING_STATE          = "onboarding_state";
        public const string s_JSON_IPC_CONNECTION_FAILURE_TYPE   = "connection_failure_type";

        /// <summary>
        /// This last group drops the column alignment; its keys match ConnectionType, BatteryStatus
        /// and PairingMethodType by wording only.
        /// </summary>
        public const string s_JSON_IPC_CONNECTIVITY_TYPE  = "connectivity_type";
        public const string s_JSON_IPC_BATTERY_STATUS     = "battery_status";
        public const string s_JSON_IPC_PAIRING_METHOD     = "pairing_method";
        public const string s_JSON_IPC_CHARGE_LEVEL       = "charge_level";
        public const string s_JSON_IPC_DFU_ERROR_CODE     = "dfu_error_code";
        public const string s_JSON_IPC_POPUP              = "popup";
    } // End JSONStrings
}
