/*
 * Feeds the service JSON messages built the way the apps build them and checks the category and
 * payload of each event the service passes on. Each test hands the JSON text straight to
 * NamedPipeAppToAnalyticsService.ProcessMessage, so no pipe is involved. Program.UserOptIn and the
 * service's open-session state are static and shared across tests. Every test therefore starts
 * from opted in and ends the sessions it opens, such as a presentation or an open settings dialog.
 */
using System;
using System.IO;
using System.Linq;
using AnalyticsPipeMessages;
using GarvoNor;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;
using static AnalyticsPipeMessages.JSONStrings;

namespace CalreTix.Tests
{
    /// <summary>
    /// The service jobs S1-S7, driven through NamedPipeAppToAnalyticsService.ProcessMessage with
    /// the JSON the apps send, checked on what reaches the DeskMetrics stand-in.
    /// </summary>
    public class AnalyticsServiceTests
    {
        /// <summary>
        /// Current-user key whose CollectAnonymousData value RegistryHelper.GetCollectAnonymousData
        /// reads; tests write 0 there to start opted out.
        /// </summary>
        private const string PresenterKey = @"SOFTWARE\Calbelia\CalbeliaPresenter";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test begins opted in even after one
        /// that left UserOptIn false.
        /// </summary>
        public AnalyticsServiceTests()
        {
            Program.UserOptIn = true;
        }

        /// <summary>
        /// The id goes in as a number under the id field and is added after the other fields;
        /// ProcessMessage then receives the JSON text.
        /// </summary>
        private static void Send(AnalyticsPipeMessageIDs id, object fields = null)
        {
            JObject msg = fields == null ? new JObject() : JObject.FromObject(fields);
            msg[s_JSON_IPC_FIELD_ID] = (uint)id;
            NamedPipeAppToAnalyticsService.ProcessMessage(msg.ToString());
        }

        /// <summary>
        /// Both the control id and the start flag travel as strings.
        /// </summary>
        private static void Key(int controlId, bool isStart) =>
            Send(AnalyticsPipeMessageIDs.KEYSTROKE, new JObject { [s_JSON_IPC_KEYSTROKE_CONTROL_ID] = controlId.ToString(), [s_JSON_IPC_KEYSTROKE_IS_START] = isStart.ToString() });

        /// <summary>
        /// Only the consent flag and the cursor speed vary, so an open/close pair differs in
        /// nothing else.
        /// </summary>
        private static JObject AdvancedSettings(bool anonymousData, double cursorSpeed = 5) => new JObject
        {
            [s_JSON_IPC_CURSOR_SPEED] = cursorSpeed, [s_JSON_IPC_CURSOR_CENTERING] = true, [s_JSON_IPC_VIBRATION_INTENSITY] = 3,
            [s_JSON_IPC_TIME_MANAGEMENT_VIBRATION] = true, [s_JSON_IPC_BATTERY_ALERT_VIBRATION] = false, [s_JSON_IPC_START_SW_ON_STARTUP] = true,
            [s_JSON_IPC_SW_VERSION] = "1.2", [s_JSON_IPC_FW_VERSION] = "No Device", [s_JSON_IPC_ANONYMOUS_DATA] = anonymousData
        };

        [Fact]
        public void S1_PresentationIsReportedOnceAtItsEndWithItsCounts()
        {
            var sent = SentEvents.During(() =>
            {
                // The screen list travels as a JSON string inside the field; the two entries give
                // Screen_Count 2.
                Send(AnalyticsPipeMessageIDs.PRESENTATION_STARTED, new JObject { [s_JSON_IPC_PRESENTATION_APPLICATION] = "POWERPNT", [s_JSON_IPC_SCREENS] = "[{\"Width\":1920,\"Height\":1080},{\"Width\":1280,\"Height\":720}]" });
                for (int i = 0; i < 5; i++)
                    Key((int)ControlId.HoldNext, true);
                Key((int)ControlId.LeftClick, true);
                // Setting the cursor to Spotlight first is what makes the following pointer press
                // and release count as spotlight time.
                Send(AnalyticsPipeMessageIDs.CURSOR_STATUS, new JObject { [s_JSON_IPC_CURSOR_STATUS] = (int)CursorEnumFromManager.Spotlight });
                Key((int)ControlId.Pointer, true);
                // The pause keeps the time between press and release above zero, so
                // Spotlight_Duration is positive.
                System.Threading.Thread.Sleep(50);
                Key((int)ControlId.Pointer, false);
                // During a presentation the battery alert is recorded on the Presentation event
                // rather than sent on its own; with the popup shown, it is named
                // Battery_Alert_Vibration_And_Popup.
                Send(AnalyticsPipeMessageIDs.BATTERY_ALERT, new JObject { [s_JSON_IPC_CHARGE_LEVEL] = "5", [s_JSON_IPC_POPUP] = true });
                // The timer event is sent at once, which is why Timer_Event comes before
                // Presentation.
                Send(AnalyticsPipeMessageIDs.TIMER_EVENT, new JObject { [s_JSON_IPC_TIMER_EVENT] = "Reset" });
                // Only the end of the presentation sends the Presentation event with everything
                // gathered since the start.
                Send(AnalyticsPipeMessageIDs.PRESENTATION_ENDED);
            });

            Assert.Equal(new[] { "Timer_Event", "Presentation" }, sent.Select(e => e.Key));
            JObject presentation = sent[1].Value;
            Assert.Equal("POWERPNT", (string)presentation["Presentation_SW"]);
            Assert.Equal(2, (int)presentation["Screen_Count"]);
            Assert.Equal(1280, (int)presentation["Screens"][1]["Width"]);
            // Raw counts are halved with round-half-to-even: 5 gives 2 and 1 gives 0.
            Assert.Equal(2, (int)presentation["HoldNext_Action_Count"]);
            Assert.Equal(0, (int)presentation["Left_Click_Count"]);
            Assert.True((double)presentation["Spotlight_Duration"] > 0);
            // Only Spotlight mode was active, so no magnifier time builds up.
            Assert.Equal(0, (double)presentation["Magnify_Duration"]);
            Assert.Equal("Battery_Alert_Vibration_And_Popup", (string)presentation["Battery_Alert"]);
            Assert.Equal("Reset", (string)sent[0].Value["Timer_Window_Action"]);
        }

        [Fact]
        public void TimerEventAndCursorStatusOutsideAPresentationAreDropped()
        {
            var sent = SentEvents.During(() =>
            {
                // No presentation is open here, so the service has no session to attach these to.
                Send(AnalyticsPipeMessageIDs.TIMER_EVENT, new JObject { [s_JSON_IPC_TIMER_EVENT] = "Full_Screen" });
                Send(AnalyticsPipeMessageIDs.CURSOR_STATUS, new JObject { [s_JSON_IPC_CURSOR_STATUS] = (int)CursorEnumFromManager.Spotlight });
            });

            Assert.Empty(sent);
        }

        [Fact]
        public void S2_AdvancedSettingsChangeIsReportedAndConsentIsStored()
        {
            // Stored consent is off before the dialog opens, so the service begins opted out.
            using (var key = Registry.CurrentUser.CreateSubKey(PresenterKey))
                key.SetValue("CollectAnonymousData", 0);
            Program.UserOptIn = RegistryHelper.GetCollectAnonymousData();

            var sent = SentEvents.During(() =>
            {
                // The dialog opens with consent off and speed 5 and closes with consent on and
                // speed 8.
                Send(AnalyticsPipeMessageIDs.ADVANCED_SETTINGS_OPENED, AdvancedSettings(false, cursorSpeed: 5));
                Send(AnalyticsPipeMessageIDs.ADVANCED_SETTINGS_CLOSED, AdvancedSettings(true, cursorSpeed: 8));
            });

            // Turning consent on is reported first as Opted_In, and the settings change that
            // follows is then sent too.
            Assert.Equal(new[] { "Opted_In", "Advanced_Settings_Changed" }, sent.Select(e => e.Key));
            // Delta is the closing speed minus the opening one: 8 - 5 = 3.
            Assert.Equal(3, (double)sent[1].Value["Cursor_Speed"]["Delta"]);
            Assert.True(Program.UserOptIn);
            // The new consent is written back to the registry as well as to Program.UserOptIn.
            Assert.True(RegistryHelper.GetCollectAnonymousData());
        }

        [Fact]
        public void SettingsClosedWithNothingChangedSendsNothing()
        {
            var sent = SentEvents.During(() =>
            {
                Send(AnalyticsPipeMessageIDs.ADVANCED_SETTINGS_OPENED, AdvancedSettings(true));
                Send(AnalyticsPipeMessageIDs.ADVANCED_SETTINGS_CLOSED, AdvancedSettings(true));
                // A second close has nothing open to compare with.
                Send(AnalyticsPipeMessageIDs.ADVANCED_SETTINGS_CLOSED, AdvancedSettings(true, cursorSpeed: 9));
                Send(AnalyticsPipeMessageIDs.ACTIVE_SETTINGS_TIMER_OPENED, new JObject { [s_JSON_IPC_PREVIOUS_VALUE] = "min30" });
                // A timer value closed unchanged, min30 to min30, sends nothing either.
                Send(AnalyticsPipeMessageIDs.ACTIVE_SETTINGS_TIMER_CLOSED, new JObject { [s_JSON_IPC_NEW_VALUE] = "min30" });
            });

            Assert.Empty(sent);
        }

        /// <summary>
        /// The sizes travel as strings; only the spotlight size varies between calls.
        /// </summary>
        private static JObject Highlight(double spotlightSize) => new JObject
        {
            [s_JSON_IPC_POINTER_SPOTLIGHT] = new JObject { [s_JSON_IPC_SETTING_ACTIVE] = "True", [s_JSON_IPC_SETTING_CURSOR_ON] = "False", [s_JSON_IPC_SETTING_SIZE] = spotlightSize.ToString() },
            [s_JSON_IPC_POINTER_MAGNIFIER] = new JObject { [s_JSON_IPC_SETTING_ACTIVE] = "False", [s_JSON_IPC_SETTING_CURSOR_ON] = "False", [s_JSON_IPC_SETTING_SIZE] = "2" },
            [s_JSON_IPC_POINTER_CIRCLE] = new JObject { [s_JSON_IPC_SETTING_ACTIVE] = "False", [s_JSON_IPC_SETTING_CURSOR_ON] = "True", [s_JSON_IPC_SETTING_SIZE] = "3" }
        };

        [Fact]
        public void S3_ActiveSettingsChangesAreReportedUnderTheirOwnNames()
        {
            var sent = SentEvents.During(() =>
            {
                // The spotlight size goes from 40 to 60.
                Send(AnalyticsPipeMessageIDs.ACTIVE_SETTINGS_HIGHLIGHT_OPENED, Highlight(40));
                Send(AnalyticsPipeMessageIDs.ACTIVE_SETTINGS_HIGHLIGHT_CLOSED, Highlight(60));
                Send(AnalyticsPipeMessageIDs.ACTIVE_SETTINGS_TIMER_OPENED, new JObject { [s_JSON_IPC_PREVIOUS_VALUE] = "min30" });
                Send(AnalyticsPipeMessageIDs.ACTIVE_SETTINGS_TIMER_CLOSED, new JObject { [s_JSON_IPC_NEW_VALUE] = "Clock" });
                // One close message serves both hold buttons; the open message before it decides
                // whether the change is reported as HoldNext or HoldBack.
                Send(AnalyticsPipeMessageIDs.ACTIVE_SETTINGS_HOLD_NEXT_OPENED, new JObject { [s_JSON_IPC_PREVIOUS_VALUE] = "FastForward" });
                Send(AnalyticsPipeMessageIDs.ACTIVE_SETTINGS_HOLD_BUTTON_CLOSED, new JObject { [s_JSON_IPC_NEW_VALUE] = "Scroll" });
                Send(AnalyticsPipeMessageIDs.ACTIVE_SETTINGS_HOLD_BACK_OPENED, new JObject { [s_JSON_IPC_PREVIOUS_VALUE] = "Pan" });
                Send(AnalyticsPipeMessageIDs.ACTIVE_SETTINGS_HOLD_BUTTON_CLOSED, new JObject { [s_JSON_IPC_NEW_VALUE] = "BlankScreen" });
                Send(AnalyticsPipeMessageIDs.ACTIVE_SETTINGS_HOLD_BACK_OPENED, new JObject { [s_JSON_IPC_PREVIOUS_VALUE] = "Pan" });
                // Pan to Pan is unchanged, so this last pair adds no event, leaving four in all.
                Send(AnalyticsPipeMessageIDs.ACTIVE_SETTINGS_HOLD_BUTTON_CLOSED, new JObject { [s_JSON_IPC_NEW_VALUE] = "Pan" });
            });

            Assert.Equal(new[] { "Pointer_Changed", "Timer_Changed", "HoldNext_Action_Changed", "HoldBack_Action_Changed" }, sent.Select(e => e.Key));
            Assert.Equal(20, (double)sent[0].Value["Spotlight_Size"]["Delta"]);
            Assert.Equal("Clock", (string)sent[1].Value["New_Timer_Value"]);
            Assert.Equal("Scroll", (string)sent[2].Value["New_CustomAction_Value"]);
        }

        [Fact]
        public void S4_BatteryAlertAndChargingAreReported()
        {
            var sent = SentEvents.During(() =>
            {
                // Charge level and popup flag are sent with no presentation open, so the alert
                // goes out as its own Battery_Alert event.
                Send(AnalyticsPipeMessageIDs.BATTERY_ALERT, new JObject { [s_JSON_IPC_CHARGE_LEVEL] = "10", [s_JSON_IPC_POPUP] = false });
                Send(AnalyticsPipeMessageIDs.CHARGING_EVENT, new JObject { [s_JSON_IPC_CHARGING_EVENT] = "Charging" });
                Send(AnalyticsPipeMessageIDs.CHARGING_EVENT, new JObject { [s_JSON_IPC_CHARGING_EVENT] = "Discharging" });
                // The three charging transitions give a single Charging_Event.
                Send(AnalyticsPipeMessageIDs.CHARGING_EVENT, new JObject { [s_JSON_IPC_CHARGING_EVENT] = "Charging" });
            });

            Assert.Equal(new[] { "Battery_Alert", "Charging_Event" }, sent.Select(e => e.Key));
            Assert.Equal(10, (int)sent[0].Value["Charge_Level"]);
            double hours = (double)sent[1].Value["Duration"];
            // The test reads Duration as hours; messages milliseconds apart stay under 0.01 h,
            // which is 36 seconds.
            Assert.InRange(hours, 0, 0.01);
        }

        /// <summary>
        /// Connectivity and pairing method vary between arrivals; battery status and charge level
        /// stay fixed, and pairing defaults to Unifying.
        /// </summary>
        private static JObject Arrival(string connectivity, string pairing = "Unifying") => new JObject
        {
            [s_JSON_IPC_CONNECTIVITY_TYPE] = connectivity, [s_JSON_IPC_PAIRING_METHOD] = pairing,
            [s_JSON_IPC_BATTERY_STATUS] = "Discharging", [s_JSON_IPC_CHARGE_LEVEL] = "80"
        };

        [Fact]
        public void S5_DeviceAndStatusReports()
        {
            var sent = SentEvents.During(() =>
            {
                Send(AnalyticsPipeMessageIDs.DEVICE_ARRIVED, Arrival("Unifying"));
                Send(AnalyticsPipeMessageIDs.DEVICE_ARRIVED, Arrival("Unifying"));
                Send(AnalyticsPipeMessageIDs.DEVICE_ARRIVED, Arrival("Bluetooth"));
                Send(AnalyticsPipeMessageIDs.DEVICE_ARRIVED, Arrival("Unifying", pairing: "UnifyingReady"));
                // The state arrives with its namespace, and only the part after the last dot is
                // reported.
                Send(AnalyticsPipeMessageIDs.ONBOARDING_CLOSED, new JObject { [s_JSON_IPC_ONBOARDING_STATE] = "CyriLia.GotBasicsState" });
                Send(AnalyticsPipeMessageIDs.CONNECTION_FAILURE, new JObject { [s_JSON_IPC_CONNECTION_FAILURE_TYPE] = "Timeout" });
                // The error code arrives as a string and is reported as a number, 18.
                Send(AnalyticsPipeMessageIDs.DFU_FAILED, new JObject { [s_JSON_IPC_DFU_ERROR_CODE] = "18" });
            });

            // The second arrival matches the first and is not reported again; one that differs in
            // connectivity or in pairing is.
            Assert.Equal(new[] { "Device_Arrived", "Device_Arrived", "Device_Arrived", "Onboarding_Closed", "Connection_Failure", "DFU_Failed" }, sent.Select(e => e.Key));
            Assert.Equal("Bluetooth", (string)sent[1].Value["Connectivity_Type"]);
            Assert.Equal("UnifyingReady", (string)sent[2].Value["Pairing_Type"]);
            Assert.Equal(80, (int)sent[0].Value["Charge_Level"]);
            Assert.Equal("GotBasicsState", (string)sent[3].Value["Onboarding_State"]);
            Assert.Equal("Timeout", (string)sent[4].Value["Failure_Reason"]);
            Assert.Equal(18, (int)sent[5].Value["Error_Code"]);
        }

        [Fact]
        public void S6_OptedOutSendsNothingButTheQaFileGetsEachEvent()
        {
            // The value written below points the service's copy of each event at this temp file.
            string qaFile = Path.GetTempFileName();
            using (var key = Registry.CurrentUser.CreateSubKey(PresenterKey))
                key.SetValue("CollectAnonymousData", 0);
            // Writing under the local-machine hive needs the test to run with administrator
            // rights.
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Logishrd\Analytics"))
                key.SetValue("PrintAnalyticsToLocation", qaFile);
            try
            {
                Program.UserOptIn = RegistryHelper.GetCollectAnonymousData();
                // Opted out, nothing is passed on, but the QA file still gets the event, marked
                // OPTED-OUT, with its payload.
                var optedOut = SentEvents.During(() => Send(AnalyticsPipeMessageIDs.CONNECTION_FAILURE, new JObject { [s_JSON_IPC_CONNECTION_FAILURE_TYPE] = "NoReceiver" }));
                Program.UserOptIn = true;
                var optedIn = SentEvents.During(() => Send(AnalyticsPipeMessageIDs.DFU_FAILED, new JObject { [s_JSON_IPC_DFU_ERROR_CODE] = "4" }));

                Assert.Empty(optedOut);
                Assert.Single(optedIn);
                string qa = File.ReadAllText(qaFile);
                // The marker is written straight after the event name, with no space between them.
                Assert.Contains("Connection_FailureOPTED-OUT", qa);
                Assert.Contains("NoReceiver", qa);
                Assert.Contains(": DFU_Failed ---", qa);
            }
            finally
            {
                // Removing the value and the file keeps later tests from writing to a deleted
                // path.
                using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Logishrd\Analytics"))
                    key.DeleteValue("PrintAnalyticsToLocation");
                File.Delete(qaFile);
            }
        }

        [Fact]
        public void S7_UnknownIdIsIgnored()
        {
            // The id is an unknown number sent as a string; the test passes only if ProcessMessage
            // neither throws nor sends.
            var sent = SentEvents.During(() => NamedPipeAppToAnalyticsService.ProcessMessage("{\"id\":\"2999\"}"));

            Assert.Empty(sent);
        }
    }
}
