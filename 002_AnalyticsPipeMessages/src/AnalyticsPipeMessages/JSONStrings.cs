/*
 * Holds the JSON field names used in messages that pass between the app and the analytics service.
 * Each one is a const, so its value is compiled into every caller, and a changed value takes
 * effect only after those callers are rebuilt. The names must match exactly what the sending side
 * writes. A JObject lookup with a key that is not present returns null rather than failing, so a
 * mismatch shows up later as a missing value.
 */
using GarvoNor;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace AnalyticsPipeMessages
{
    public static class JSONStrings
    {
        /// <summary>
        /// ProcessMessage reads this same key with the literal "id" to choose a handler, so the two
        /// must stay equal.
        /// </summary>
        public const string s_JSON_IPC_FIELD_ID = "id";
        public const string s_JSON_IPC_FIELD_UNIT_ID = "unit_id";
        public const string s_JSON_IPC_CURSOR_SPEED = "cursor_speed";
        public const string s_JSON_IPC_CURSOR_CENTERING = "cursor_centering";
        public const string s_JSON_IPC_VIBRATION_INTENSITY = "vibration_intensity";
        public const string s_JSON_IPC_TIME_MANAGEMENT_VIBRATION = "time_management_vibration";
        public const string s_JSON_IPC_BATTERY_ALERT_VIBRATION = "battery_alert_vibration";
        public const string s_JSON_IPC_CONNECTION_ALERT_VIBRATION = "connection_alert_vibration";
        public const string s_JSON_IPC_START_SW_ON_STARTUP = "start_sw_on_startup";
        public const string s_JSON_IPC_SW_VERSION = "sw_version";
        public const string s_JSON_IPC_FW_VERSION = "fw_version";
        public const string s_JSON_IPC_ANONYMOUS_DATA = "anonymous_data";
        public const string s_JSON_IPC_PREVIOUS_VALUE = "previous_value";
        public const string s_JSON_IPC_NEW_VALUE = "new_value";
        public const string s_JSON_IPC_CHARGE_LEVEL = "charge_level";
        public const string s_JSON_IPC_PRESENTATION_APPLICATION = "presentation_application";
        public const string s_JSON_IPC_RESOLUTION = "resolution";
        public const string s_JSON_IPC_SCREEN_COUNT = "screen_count";
        public const string s_JSON_IPC_SCREENS = "screens";
        public const string s_JSON_IPC_KEYSTROKE_CONTROL_ID = "control_id";
        public const string s_JSON_IPC_KEYSTROKE_IS_START = "is_start";
        /// <summary>
        /// ProcessMessage reads the CURSOR_STATUS payload with the literal "cursor_status" and
        /// converts it to Int32, so this constant and that literal must stay in step.
        /// </summary>
        public const string s_JSON_IPC_CURSOR_STATUS = "cursor_status";
        /// <summary>
        /// These pointer keys are lowercase JSON names. They differ from the capitalized strings
        /// that HighlightEnum members serialize to.
        /// </summary>
        public const string s_JSON_IPC_POINTER_SPOTLIGHT = "spotlight";
        public const string s_JSON_IPC_POINTER_MAGNIFIER = "magnify";
        public const string s_JSON_IPC_POINTER_CIRCLE = "circle";
        public const string s_JSON_IPC_SETTING_ACTIVE = "active";
        public const string s_JSON_IPC_SETTING_CURSOR_ON = "cursor_on";
        public const string s_JSON_IPC_SETTING_SIZE = "size";
        public const string s_JSON_IPC_TIMER_EVENT = "timer_event";
        public const string s_JSON_IPC_CHARGING_EVENT = "charging_event";
        public const string s_JSON_IPC_ONBOARDING_STATE = "onboarding_state";
        public const string s_JSON_IPC_CONNECTION_FAILURE_TYPE = "connection_failure_type";
        public const string s_JSON_IPC_CONNECTIVITY_TYPE = "connectivity_type";
        public const string s_JSON_IPC_BATTERY_STATUS = "battery_status";
        public const string s_JSON_IPC_PAIRING_METHOD = "pairing_method";
        public const string s_JSON_IPC_DFU_ERROR_CODE = "dfu_error_code";
        public const string s_JSON_IPC_POPUP = "popup";
    }
}
