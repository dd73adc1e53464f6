/*
 * Turns user-interface and device events into JSON messages for a separate analytics process. Each
 * method builds a JObject whose id field is the numeric value of an AnalyticsPipeMessageIDs member
 * written as a decimal string, adds its event fields, serializes the object with Json.NET and
 * passes the text to AppToAnalyticsClient.SendMessage. Any exception while building or sending is
 * caught and logged, so a bad argument drops only that one message and never reaches the caller.
 * Only SendAdvancedSettingsClosed may start the analytics process before sending; the other
 * methods send without checking it.
 */
using AnalyticsCSharpSDK;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UIToAnalytics
{
    public static class UIToAnalytics
    {
        /// <summary>
        /// Written as fw_version when no firmware version is given, so the settings messages always
        /// carry that field.
        /// </summary>
        private const string _noDevice = "No Device";

        /// <summary>
        /// Reports the settings panel state when it opens; the closed counterpart below sends the
        /// same fields under its own id.
        /// </summary>
        public static void SendAdvancedSettingsOpened(double cursorSpeed, bool cursorCentering, double vibrationIntensity, bool timeManagementVibration, bool batteryAlertVibration,
                                                        bool swAutoUpdate, bool startSWOnStartUp, string swVersion, string fwVersion, bool anonymousData)
        {
            try
            {
                JObject analyticsMessageBody = new JObject();
                // Casting to uint before ToString writes the id as digits rather than the member
                // name: a member with value 7 is sent as "7".
                analyticsMessageBody["id"] = ((uint)AnalyticsPipeMessageIDs.ADVANCED_SETTINGS_OPENED).ToString();
                // The invariant culture keeps the decimal point a period, so 1.5 is sent as "1.5"
                // even where the local culture would write "1,5".
                analyticsMessageBody["cursor_speed"] = cursorSpeed.ToString(CultureInfo.InvariantCulture);
                // Boolean ToString gives "True" or "False", so these flags travel as strings, not
                // JSON booleans.
                analyticsMessageBody["cursor_centering"] = cursorCentering.ToString();
                analyticsMessageBody["vibration_intensity"] = vibrationIntensity.ToString(CultureInfo.InvariantCulture);
                analyticsMessageBody["time_management_vibration"] = timeManagementVibration.ToString();
                analyticsMessageBody["battery_alert_vibration"] = batteryAlertVibration.ToString();
                analyticsMessageBody["start_sw_on_startup"] = startSWOnStartUp.ToString();
                analyticsMessageBody["sw_version"] = swVersion;
                // A null firmware version becomes the No Device text, so this field is never null.
                analyticsMessageBody["fw_version"] = fwVersion == null ? _noDevice : fwVersion;
                analyticsMessageBody["anonymous_data"] = anonymousData.ToString();
                // Serializing with default settings gives compact JSON text such as
                // {"id":"7","cursor_speed":"1.5",...}.
                AppToAnalyticsClient.SendMessage(JsonConvert.SerializeObject(analyticsMessageBody));
            }
            catch (Exception ex)
            {
                // Logs the full exception text, stack trace included, and returns without
                // rethrowing.
                FenleRix.Util.Logger.Instance.LogError($"[Analytics] Exception handled in SendAdvancedSettingsOpened(). Probably a null value. Message: {ex.ToString()}");   
            }
        }

        /// <summary>
        /// Builds the same fields as the opened message under the closed id, then may start the
        /// analytics process before sending.
        /// </summary>
        public static void SendAdvancedSettingsClosed(double cursorSpeed, bool cursorCentering, double vibrationIntensity, bool timeManagementVibration, bool batteryAlertVibration,
                                                        bool swAutoUpdate, bool startSWOnStartUp, string swVersion, string fwVersion, bool anonymousData)
        {
            try
            {
                JObject analyticsMessageBody = new JObject();
                analyticsMessageBody["id"] = ((uint)AnalyticsPipeMessageIDs.ADVANCED_SETTINGS_CLOSED).ToString();
                analyticsMessageBody["cursor_speed"] = cursorSpeed.ToString(CultureInfo.InvariantCulture);
                analyticsMessageBody["cursor_centering"] = cursorCentering.ToString();
                analyticsMessageBody["vibration_intensity"] = vibrationIntensity.ToString(CultureInfo.InvariantCulture);
                analyticsMessageBody["time_management_vibration"] = timeManagementVibration.ToString();
                analyticsMessageBody["battery_alert_vibration"] = batteryAlertVibration.ToString();
                analyticsMessageBody["start_sw_on_startup"] = startSWOnStartUp.ToString();
                // ToString on a null swVersion throws, so the whole message is skipped and only
                // the log entry remains.
                analyticsMessageBody["sw_version"] = swVersion.ToString();
                analyticsMessageBody["fw_version"] = fwVersion == null ? _noDevice : fwVersion;
                analyticsMessageBody["anonymous_data"] = anonymousData.ToString();

                // handle the states when the anonymous data has changed from false->true, and the analytics process wasn't running.
                // we have to explicity start analytics then, since it was always running before.
                bool isAnalyticsRunning = GarvoNorInteraction.IsProcessRunning();
                if(anonymousData && !isAnalyticsRunning)
                {
                    GarvoNorInteraction.StartProcess(false,null,null);
                }
                // The message is sent after the start attempt, whether or not a start was needed.
                AppToAnalyticsClient.SendMessage(JsonConvert.SerializeObject(analyticsMessageBody));
            }
            catch (Exception ex)
            {
                FenleRix.Util.Logger.Instance.LogError($"[Analytics] Exception handled in SendAdvancedSettingsClosed(). Probably a null value. Message: {ex.ToString()}");
            }
        }

        public static void SendBatteryAlertEvent(UInt32 chargeLevel, Boolean popup)
        {
            try
            {
                JObject analyticsMessageBody = new JObject();
                analyticsMessageBody["id"] = ((uint)AnalyticsPipeMessageIDs.BATTERY_ALERT).ToString();
                analyticsMessageBody["charge_level"] = chargeLevel.ToString();
                // Stored as a JSON boolean rather than the "True"/"False" string the other flags
                // use, while charge_level goes as a string.
                analyticsMessageBody["popup"] = popup;
                AppToAnalyticsClient.SendMessage(JsonConvert.SerializeObject(analyticsMessageBody));
            }
            catch (Exception ex)
            {
                FenleRix.Util.Logger.Instance.LogError($"[Analytics] Exception handled in SendBatteryAlertEvent(). Probably a null value. Message: {ex.ToString()}");
            }
        }

        public static void PresentationStartedEvent(String presentationApplication, List<Screen> screens)
        {
            try
            {
                JObject analyticsMessageBody = new JObject();
                analyticsMessageBody["id"] = ((uint)AnalyticsPipeMessageIDs.PRESENTATION_STARTED).ToString();
                // A null application name throws here, so the event is only logged.
                analyticsMessageBody["presentation_application"] = presentationApplication.ToString();
                // The screen list is serialized to its own JSON text and stored as a string value.
                // The outer message therefore carries it escaped, as "screens":"[{...}]", not as a
                // nested array.
                analyticsMessageBody["screens"] = JsonConvert.SerializeObject(screens);
                AppToAnalyticsClient.SendMessage(JsonConvert.SerializeObject(analyticsMessageBody));
            }
            catch (Exception ex)
            {
                FenleRix.Util.Logger.Instance.LogError($"[Analytics] Exception handled in PresentationStartedEvent(). Probably a null value. Message: {ex.ToString()}");
            }
        }

        public static void PresentationEndedEvent()
        {
            try
            {
                JObject analyticsMessageBody = new JObject();
                // This message carries only the id field.
                analyticsMessageBody["id"] = ((uint)AnalyticsPipeMessageIDs.PRESENTATION_ENDED).ToString();
                AppToAnalyticsClient.SendMessage(JsonConvert.SerializeObject(analyticsMessageBody));
            }
            catch (Exception ex)
            {
                FenleRix.Util.Logger.Instance.LogError($"[Analytics] Exception handled in PresentationEndedEvent(). Probably a null value. Message: {ex.ToString()}");
            }
        }

        public static void KeystrokeEvent(int controlID, bool isStart)
        {
            try
            {
                JObject analyticsMessageBody = new JObject();
                analyticsMessageBody["id"] = ((uint)AnalyticsPipeMessageIDs.KEYSTROKE).ToString();
                // The control id is sent as a decimal string, so 12 becomes "12".
                analyticsMessageBody["control_id"] = controlID.ToString();
                analyticsMessageBody["is_start"] = isStart.ToString();
                AppToAnalyticsClient.SendMessage(JsonConvert.SerializeObject(analyticsMessageBody));
            }
            catch (Exception ex)
            {
                FenleRix.Util.Logger.Instance.LogError($"[Analytics] Exception handled in KeystrokeEvent(). Probably a null value. Message: {ex.ToString()}");
            }
        }

        public static void TimerEvent(TimerEvents TimerEvent)
        {
            try
            {
                JObject analyticsMessageBody = new JObject();
                analyticsMessageBody["id"] = ((uint)AnalyticsPipeMessageIDs.TIMER_EVENT).ToString();
                // Enum ToString writes the member name, or the number for a value with no named
                // member, unlike the numeric id field.
                analyticsMessageBody["timer_event"] = TimerEvent.ToString();
                AppToAnalyticsClient.SendMessage(JsonConvert.SerializeObject(analyticsMessageBody));
            }
            catch (Exception ex)
            {
                FenleRix.Util.Logger.Instance.LogError($"[Analytics] Exception handled in TimerEvent(). Probably a null value. Message: {ex.ToString()}");
            }
        }

        public static void ChargingEvent(ChargingEvents ChargingEvent)
        {
            try
            {
                JObject analyticsMessageBody = new JObject();
                analyticsMessageBody["id"] = ((uint)AnalyticsPipeMessageIDs.CHARGING_EVENT).ToString();
                // As with timer events, the member name is sent rather than its number.
                analyticsMessageBody["charging_event"] = ChargingEvent.ToString();
                AppToAnalyticsClient.SendMessage(JsonConvert.SerializeObject(analyticsMessageBody));
            }
            catch (Exception ex)
            {
                FenleRix.Util.Logger.Instance.LogError($"[Analytics] Exception handled in ChargingEvent(). Probably a null value. Message: {ex.ToString()}");
            }
        }

        public static void SendActiveSettings_Highlight_Opened(List<DorsaVel.IHighlightOption> HighlightOptions)
        {
            try
            {
                JObject analyticsMessageBody = new JObject();

                // Each option becomes a nested object keyed by its lowercased name. A later option
                // with the same name replaces the earlier one, an empty list sends only the id,
                // and a null list throws and is logged.
                foreach (var item in HighlightOptions)
                { 
                    analyticsMessageBody[item.HighlightName.ToString().ToLower()] = new JObject();
                    analyticsMessageBody[item.HighlightName.ToString().ToLower()]["active"] = item.IsActive.ToString();
                    analyticsMessageBody[item.HighlightName.ToString().ToLower()]["cursor_on"] = item.ShowCursor.ToString();
                    // Size is formatted with the invariant culture, like the other numeric
                    // settings, so its decimal point is always a period.
                    analyticsMessageBody[item.HighlightName.ToString().ToLower()]["size"] = item.Size.ToString(CultureInfo.InvariantCulture);
                }
                // Written after the loop, so it replaces any option whose lowercased name is id.
                analyticsMessageBody["id"] = ((uint)AnalyticsPipeMessageIDs.ACTIVE_SETTINGS_HIGHLIGHT_OPENED).ToString();
                AppToAnalyticsClient.SendMessage(JsonConvert.SerializeObject(analyticsMessageBody));
            }
            catch (Exception ex)
            {
                FenleRix.Util.Logger.Instance.LogError($"[Analytics] Exception handled in SendActiveSettings_Highlight_Opened(). Probably a null value. Message: {ex.ToString()}");
            }
        }
        public static void SendActiveSettings_Highlight_Closed(List<DorsaVel.IHighlightOption> HighlightOptions)
        {
            try
            {
                JObject analyticsMessageBody = new JObject();

                // Same shape as the opened message with only the id different, so the two can be
                // compared key by key.
                foreach (var item in HighlightOptions)
                {
                    analyticsMessageBody[item.HighlightName.ToString().ToLower()] = new JObject();
                    analyticsMessageBody[item.HighlightName.ToString().ToLower()]["active"] = item.IsActive.ToString();
                    analyticsMessageBody[item.HighlightName.ToString().ToLower()]["cursor_on"] = item.ShowCursor.ToString();
                    analyticsMessageBody[item.HighlightName.ToString().ToLower()]["size"] = item.Size.ToString(CultureInfo.InvariantCulture);
                }
                analyticsMessageBody["id"] = ((uint)AnalyticsPipeMessageIDs.ACTIVE_SETTINGS_HIGHLIGHT_CLOSED).ToString();
                AppToAnalyticsClient.SendMessage(JsonConvert.SerializeObject(analyticsMessageBody));
            }
            catch (Exception ex)
            {
                FenleRix.Util.Logger.Instance.LogError($"[Analytics] Exception handled in SendActiveSettings_Highlight_Closed(). Probably a null value. Message: {ex.ToString()}");
            }
        }

        public static void SendActiveSettings_Timer_Opened(string TimerValue)
        {
            try
            {
                JObject analyticsMessageBody = new JObject();
                analyticsMessageBody["id"] = ((uint)AnalyticsPipeMessageIDs.ACTIVE_SETTINGS_TIMER_OPENED).ToString();
                // The opened message reports the value before editing as previous_value; the
                // closed message reports the result as new_value.
                analyticsMessageBody["previous_value"] = TimerValue;
                AppToAnalyticsClient.SendMessage(JsonConvert.SerializeObject(analyticsMessageBody));
            }
            catch (Exception ex)
            {
                FenleRix.Util.Logger.Instance.LogError($"[Analytics] Exception handled in SendActiveSettings_Timer_Opened(). Probably a null value. Message: {ex.ToString()}");
            }
        }

        public static void SendActiveSettings_Timer_Closed(string TimerValue)
        {
            try
            {
                JObject analyticsMessageBody = new JObject();
                analyticsMessageBody["id"] = ((uint)AnalyticsPipeMessageIDs.ACTIVE_SETTINGS_TIMER_CLOSED).ToString();
                analyticsMessageBody["new_value"] = TimerValue;
                AppToAnalyticsClient.SendMessage(JsonConvert.SerializeObject(analyticsMessageBody));
            }
            catch (Exception ex)
            {
                FenleRix.Util.Logger.Instance.LogError($"[Analytics] Exception handled in SendActiveSettings_Timer_Closed(). Probably a null value. Message: {ex.ToString()}");
            }
        }

        public static void SendActiveSettings_HoldButton_Action_Opened(string CustomAction, bool HoldBack)
        {
            try
            {
                JObject analyticsMessageBody = new JObject();
                // HoldBack picks between the back and next ids, so one method serves both buttons,
                // while the closed message below has a single id for either.
                analyticsMessageBody["id"] = (HoldBack ? (uint)AnalyticsPipeMessageIDs.ACTIVE_SETTINGS_HOLD_BACK_OPENED : (uint)AnalyticsPipeMessageIDs.ACTIVE_SETTINGS_HOLD_NEXT_OPENED).ToString();
                analyticsMessageBody["previous_value"] = CustomAction;
                AppToAnalyticsClient.SendMessage(JsonConvert.SerializeObject(analyticsMessageBody));
            }
            catch (Exception ex)
            {
                FenleRix.Util.Logger.Instance.LogError($"[Analytics] Exception handled in SendActiveSettings_Custom_Action_Opened(). Probably a null value. Message: {ex.ToString()}");
            }
        }

        public static void SendActiveSettings_HoldButton_Action_Closed(string CustomAction)
        {
            try
            {
                JObject analyticsMessageBody = new JObject();
                analyticsMessageBody["id"] = ((uint)AnalyticsPipeMessageIDs.ACTIVE_SETTINGS_HOLD_BUTTON_CLOSED).ToString();
                // Sent under new_value, pairing with previous_value from the opened message.
                analyticsMessageBody["new_value"] = CustomAction;
                AppToAnalyticsClient.SendMessage(JsonConvert.SerializeObject(analyticsMessageBody));
            }
            catch (Exception ex)
            {
                FenleRix.Util.Logger.Instance.LogError($"[Analytics] Exception handled in SendActiveSettings_Custom_Action_Closed(). Probably a null value. Message: {ex.ToString()}");
            }
        }
        public static void Onboarding_Closed(string ClosingState)
        {
            try
            {
                JObject analyticsMessageBody = new JObject();
                analyticsMessageBody["id"] = ((uint)AnalyticsPipeMessageIDs.ONBOARDING_CLOSED).ToString();
                analyticsMessageBody["onboarding_state"] = ClosingState;
                AppToAnalyticsClient.SendMessage(JsonConvert.SerializeObject(analyticsMessageBody));
            }
            catch (Exception ex)
            {
                FenleRix.Util.Logger.Instance.LogError($"[Analytics] Exception handled in Onboarding_Closed(). Probably a null value. Message: {ex.ToString()}");
            }
        }
        public static void Cursor_State_Report(int cursorState)
        {
            try
            {
                JObject analyticsMessageBody = new JObject();
                analyticsMessageBody["id"] = ((uint)AnalyticsPipeMessageIDs.CURSOR_STATUS).ToString();
                // Unlike most fields, the cursor state is stored as a JSON number, 2 rather than
                // "2".
                analyticsMessageBody["cursor_status"] = cursorState;
                AppToAnalyticsClient.SendMessage(JsonConvert.SerializeObject(analyticsMessageBody));
            }
            catch (Exception ex)
            {
                FenleRix.Util.Logger.Instance.LogError($"[Analytics] Exception handled in Cursor_State_Report(). Probably a null value. Message: {ex.ToString()}");
            }
        }
        public static void Connection_Failure(string ConnectionFailureType)
        {
            try
            {
                JObject analyticsMessageBody = new JObject();
                analyticsMessageBody["id"] = ((uint)AnalyticsPipeMessageIDs.CONNECTION_FAILURE).ToString();
                analyticsMessageBody["connection_failure_type"] = ConnectionFailureType;
                AppToAnalyticsClient.SendMessage(JsonConvert.SerializeObject(analyticsMessageBody));
            }
            catch (Exception ex)
            {
                FenleRix.Util.Logger.Instance.LogError($"[Analytics] Exception handled in Connection_Failure(). Probably a null value. Message: {ex.ToString()}");
            }

        }
        public static void Device_Arrival(string ConnectivityType, string PairingType, int ChargeLevel, string BatteryStatus)
        {
            try
            {
                JObject analyticsMessageBody = new JObject();
                analyticsMessageBody["id"] = ((uint)AnalyticsPipeMessageIDs.DEVICE_ARRIVED).ToString();
                // Connectivity, pairing and battery status are sent as given, while the integer
                // charge level is converted to a decimal string, so 55 becomes "55".
                analyticsMessageBody["connectivity_type"] = ConnectivityType;
                analyticsMessageBody["pairing_method"] = PairingType;
                analyticsMessageBody["battery_status"] = BatteryStatus;
                analyticsMessageBody["charge_level"] = ChargeLevel.ToString();
                AppToAnalyticsClient.SendMessage(JsonConvert.SerializeObject(analyticsMessageBody));
            }
            catch (Exception ex)
            {
                FenleRix.Util.Logger.Instance.LogError($"[Analytics] Exception handled in Device_Arrival(). Probably a null value. Message: {ex.ToString()}");
            }
        }
        public static void DFU_Failed(int ErrorCode)
        {
            try
            {
                JObject analyticsMessageBody = new JObject();
                analyticsMessageBody["id"] = ((uint)AnalyticsPipeMessageIDs.DFU_FAILED).ToString();
                // The error code is sent as a decimal string, so 12 becomes "12".
                analyticsMessageBody["dfu_error_code"] = ErrorCode.ToString();
                AppToAnalyticsClient.SendMessage(JsonConvert.SerializeObject(analyticsMessageBody));
            }
            catch (Exception ex)
            {
                FenleRix.Util.Logger.Instance.LogError($"[Analytics] Exception handled in Device_Arrival(). Probably a null value. Message: {ex.ToString()}");
            }
        }
    }
}
