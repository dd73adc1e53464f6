/*
 * Defines the numeric message IDs and value enums shared by the app and the analytics service over
 * the named pipe. Enums marked with StringEnumConverter serialize through Json.NET as their member
 * names, such as "Full_Screen". AnalyticsPipeMessageIDs and CursorEnumFromManager lack that
 * converter, so they serialize as numbers. NamedPipeAppToAnalyticsService switches on a message's
 * "id" field against AnalyticsPipeMessageIDs, and uses EventNamesEnum names as the category
 * strings it sends onward.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace AnalyticsPipeMessages
{
    /// <summary>
    /// Messages from the app to the analytics service
    /// </summary>
    public enum AnalyticsPipeMessageIDs : UInt32
    {
        /// <summary>
        /// The IDs run contiguously from 2000, and the underlying UInt32 type matches the cast
        /// ProcessMessage applies to "id". A message with id 2000 matches no case there and is
        /// logged as unknown.
        /// </summary>
        WM_APP                              = 2000,
        ADVANCED_SETTINGS_OPENED            = 2001,
        ADVANCED_SETTINGS_CLOSED            = 2002,
        BATTERY_ALERT                       = 2003,
        PRESENTATION_STARTED                = 2004,
        PRESENTATION_ENDED                  = 2005,
        KEYSTROKE                           = 2006,
        TIMER_EVENT                         = 2007,
        CHARGING_EVENT                      = 2008,
        ACTIVE_SETTINGS_HIGHLIGHT_OPENED    = 2009,
        ACTIVE_SETTINGS_HIGHLIGHT_CLOSED    = 2010,
        ACTIVE_SETTINGS_TIMER_OPENED        = 2011,
        ACTIVE_SETTINGS_TIMER_CLOSED        = 2012,
        ACTIVE_SETTINGS_HOLD_NEXT_OPENED    = 2013,
        ACTIVE_SETTINGS_HOLD_BACK_OPENED    = 2014,
        ACTIVE_SETTINGS_HOLD_BUTTON_CLOSED  = 2015,
        ONBOARDING_CLOSED                   = 2016,
        CONNECTION_FAILURE                  = 2017,
        DEVICE_ARRIVED                      = 2018,
        DFU_FAILED                          = 2019,
        CURSOR_STATUS                       = 2020
    };

    /// <summary>
    /// This enum is serialized by member name, so renaming a member changes the JSON text that
    /// consumers receive.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TimerActionsEnum
    {
        Full_Screen,
        Reset,
        Closed
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum ChargingEnum
    {
        Charging,
        Discharging
    }

    public enum CursorEnumFromManager
    {
        /// <summary>
        /// These values are sparse rather than ordinals. Casting an int that is not listed here
        /// gives an unnamed enum value, whose ToString is the number itself.
        /// </summary>
        Undefined = 0,
        Spotlight = 38802,
        Magnify = 38818,
        Circle = 38850
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum ControlId
    {
        /// <summary>
        /// The explicit values are sparse and carry no order. The JSON output still uses the member
        /// names because of the converter.
        /// </summary>
        None = 0,
        LeftClick = 0x50,
        DoubleLeftClick = 0xDF,
        HoldNext = 0xDA,
        RightArrow = 0xD9,
        Pointer = 0xD8,
        LeftArrow = 0xDB,
        HoldBack = 0xDC,
        Cursor = 0xF
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum HoldNextEnum
    {
        FastForward,
        FastBackward,
        BlankScreen,
        Scroll,
        Pan,
        VolumeControl,
        CustomKeystroke
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum BatteryAlertEnum
    {
        Timer_Alert,
        Pop_Up_Alert,
        None,
        Battery_Alert_Vibration,
        Battery_Alert_Vibration_And_Popup
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum HighlightEnum
    {
        Spotlight,
        Magnify,
        Circle
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum EventNamesEnum
    {
        /// <summary>
        /// Member names become the DeskMetrics category strings through ToString in ProcessMessage,
        /// so a rename changes the category that is reported.
        /// </summary>
        Advanced_Settings_Changed,
        Battery_Alert,
        Presentation,
        Timer_Event,
        Charging_Event,
        Pointer_Changed,
        HoldNext_Action_Changed,
        HoldBack_Action_Changed,
        Timer_Changed,
        Onboarding_Closed,
        Connection_Failure,
        Device_Arrived,
        DFU_Failed,
        Opted_In,
        Opted_Out
    }

    /// <summary>
    /// Status of the battery
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum BatteryStatus
    {
        /// <summary>
        /// The implicit values run from 0 for Discharging up to 9 for Invalid. Only Unknown is
        /// pinned, at 0xff (255).
        /// </summary>
        Discharging,

        Recharging,

        Charge,

        ChargeComplete,

        RechargingBelowOptimalSpeed,

        InvalidBatteryType,

        ThermalError,

        OtherChargingError,

        StartChargingAndDisconnectRF,

        Invalid,

        Unknown = 0xff
    }
}
