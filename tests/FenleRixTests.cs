using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using AnalyticsCSharpSDK;
using FenleRix.IPC.Message;
using FenleRix.IPC.Types;
using FenleRix.IPC.Types.DFU;
using FenleRix.Util;
using GarvoNor;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CalreTix.Tests
{
    /// <summary>
    /// The library jobs that run here: analytics from the apps (L3), commands to the manager (L2)
    /// and the device-word decoders (L4).
    /// </summary>
    public class FenleRixTests
    {
        /// <summary>
        /// Both pipe names end in the session id, so the listeners must build it the same way the
        /// clients do.
        /// </summary>
        private static readonly int SessionId = Process.GetCurrentProcess().SessionId;

        /// <summary>
        /// A Byte-mode stand-in for the analytics service's listener: one connection is one message.
        /// </summary>
        private static List<string> ReceiveOnAnalyticsPipe(int count, Action send)
        {
            // Must match AppToAnalyticsClient.PipeName character for character, or Connect times
            // out after 500 ms.
            string pipeName = "GarvoNor{071901A1-626B-4AA8-9DEF-9CEC1907CA5A-" + SessionId + "}";
            var received = new List<string>();
            var listener = new Thread(() =>
            {
                // One server instance takes the clients in turn, and each client's connection
                // carries one message.
                using (var server = new NamedPipeServerStream(pipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte))
                {
                    for (int i = 0; i < count; i++)
                    {
                        server.WaitForConnection();
                        var bytes = new MemoryStream();
                        // CopyTo reads until the client disposes its end, so one connection yields
                        // one whole message.
                        server.CopyTo(bytes);
                        received.Add(Encoding.Default.GetString(bytes.ToArray()));
                        // Disconnecting lets the same server wait for the next client.
                        server.Disconnect();
                    }
                }
            }) { IsBackground = true };
            listener.Start();
            send();
            Assert.True(listener.Join(10000), $"received {received.Count} of {count} messages");
            return received;
        }

        [Fact]
        public void L3_PresentationFromTheAppsReachesTheServiceAsOnePresentationEvent()
        {
            // The service forwards events only while opted in, and an earlier test may have left
            // it off.
            Program.UserOptIn = true;
            // Five messages: the start, three keystrokes and the end.
            var messages = ReceiveOnAnalyticsPipe(5, () =>
            {
                UIToAnalytics.UIToAnalytics.PresentationStartedEvent("POWERPNT", new List<Screen> { new Screen { Width = 2560, Height = 1440 } });
                UIToAnalytics.UIToAnalytics.KeystrokeEvent(0xDA, true);
                UIToAnalytics.UIToAnalytics.KeystrokeEvent(0xDA, true);
                UIToAnalytics.UIToAnalytics.KeystrokeEvent(0xDC, true);
                UIToAnalytics.UIToAnalytics.PresentationEndedEvent();
            });

            // The messages are replayed into the real service in the order they arrived.
            var sent = SentEvents.During(() => messages.ForEach(NamedPipeAppToAnalyticsService.ProcessMessage));

            var presentation = Assert.Single(sent);
            Assert.Equal("Presentation", presentation.Key);
            Assert.Equal("POWERPNT", (string)presentation.Value["Presentation_SW"]);
            Assert.Equal(2560, (int)presentation.Value["Screens"][0]["Width"]);
            // Two 0xDA keystrokes are expected to give a count of 1 once the raw count is halved.
            Assert.Equal(1, (int)presentation.Value["HoldNext_Action_Count"]);
            Assert.Equal(0, (int)presentation.Value["HoldBack_Action_Count"]);

            // The keystroke worker starts on the first keystroke and queues those that come while
            // it is busy.
            TaltaRel.AnalyticsProcessor.HandleKeystroke(0xDA, true);
            TaltaRel.AnalyticsProcessor.HandleKeystroke(0xDC, true);
            Assert.True(TaltaRel.AnalyticsProcessor.KeyPressWorker.IsBusy);
            // The second keystroke waits in the queue while the worker is still busy with the
            // first.
            Assert.Single(TaltaRel.AnalyticsProcessor.KeystrokeQueue);
        }

        [Fact]
        public void L5_StartingTheManagerWithNothingInstalledReportsFailure()
        {
            // With nothing installed, the install folder and the version both come back null.
            Assert.Null(Calbelia.SpecialFolder.GetFolderPath(Calbelia.SpecialFolder.SpecialFolderId.MainAppLocation));
            Assert.Null(Calbelia.SpecialFolder.GetVersion());
            Assert.False(FenleRix.IPC.TaihoCore.StartTaihoCore());
        }

        [Fact]
        public void L2_CommandsReachTheManagerAsJsonLinesInOrder()
        {
            string pipeName = "PresenterIPC{43934ff4-74ad-4df3-aabf-d1a70657cdbc-" + SessionId + "}";
            var lines = new List<string>();
            var listener = new Thread(() =>
            {
                using (var server = new NamedPipeServerStream(pipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte))
                {
                    // All four commands must arrive over this single connection, one JSON object
                    // per line.
                    server.WaitForConnection();
                    var reader = new StreamReader(server);
                    for (int i = 0; i < 4; i++)
                        lines.Add(reader.ReadLine());
                }
            }) { IsBackground = true };
            listener.Start();

            // The order of these calls is the order the lines must arrive in.
            PostToMgr.SendEnumerateDevices();
            PostToMgr.SendBatteryStatusQuery(0x4082);
            PostToMgr.SendHapticFeedback(128);
            PostToMgr.SendAppTableSettingsChange("{prof-1}", 0x4083);

            Assert.True(listener.Join(10000), $"received {lines.Count} of 4 lines");
            var messages = lines.Select(JObject.Parse).ToList();
            Assert.Equal((uint)PipeMessages.LDEVICEMGR_ENUMERATE_DEVICES, (uint)messages[0]["id"]);
            Assert.Equal((uint)PipeMessages.LDEVICEMGR_QUERY_BATTERY_STATUS, (uint)messages[1]["id"]);
            Assert.Equal(0x4082u, (uint)messages[1]["device_id"]);
            Assert.Equal((uint)PipeMessages.LDEVICEMGR_HAPTIC_FEEDBACK, (uint)messages[2]["id"]);
            Assert.Equal(128u, (uint)messages[2]["intensity"]);
            // 0x4083 is 16515 in decimal; this command writes profile_id and device_id first and
            // the id 39 last.
            Assert.Equal("{\"profile_id\":\"{prof-1}\",\"device_id\":16515,\"id\":39}", lines[3]);
        }

        [Fact]
        public void L4_DeviceWordsDecodeConnectionTypeAndPairing()
        {
            var presenter = new DeviceInfo(0x8106);
            Assert.True(presenter.ConnectionStatus);
            Assert.Equal(ConnectionType.Unifying, presenter.ConnectionType);
            Assert.Equal(DeviceType.Presenter, presenter.DeviceType);
            Assert.Equal(PairingMethodType.Unifying, presenter.PairingMethodType);

            // Only the pairing method is expected to differ from 0x8106.
            Assert.Equal(PairingMethodType.UnifyingReady, new DeviceInfo(0x9107).PairingMethodType);
            // The pairing bits count only on Unifying connections.
            var bluetooth = new DeviceInfo(0x1206);
            Assert.False(bluetooth.ConnectionStatus);
            Assert.Equal(ConnectionType.Bluetooth, bluetooth.ConnectionType);
            Assert.Equal(PairingMethodType.Unifying, bluetooth.PairingMethodType);
        }

        [Fact]
        public void L4_WordsFirmwareAndBattery()
        {
            // The unchecked cast is needed because 0x80010002 is above int.MaxValue; the word
            // splits into high 0x8001 and low 0x0002.
            var word = new Dword(unchecked((IntPtr)(int)0x80010002));
            Assert.Equal(0x80010002u, word.Value);
            Assert.Equal((ushort)0x8001, word.HiWord);
            Assert.Equal((ushort)0x0002, word.LoWord);

            // The expected string shows the major as three decimal digits, the minor as three hex
            // digits (16 gives 010) and the build as five lowercase hex digits (0x2A gives 0002a).
            Assert.Equal("001.010.0002a", new FirmwareVersion(1, 16, 0x2A).Value);
            // This time the version comes from two words: the first word's high half gives the
            // minor (0x0010) and the second word gives the major (3) and the build (7).
            Assert.Equal("003.010.00007", new FirmwareVersion((IntPtr)0x00100000, (IntPtr)0x00030007).Value);

            var battery = new BatteryInfo((IntPtr)0x00500002);
            Assert.Equal(80u, battery.BatteryLevel);
            Assert.Equal(BatteryStatus.Charge, battery.batteryStatus);
            // A raw level of 0x96, which is 150, is expected to cap at 100.
            Assert.Equal(100u, new BatteryInfo((IntPtr)0x00960001).BatteryLevel);
        }

        [Fact]
        public void L4_DfuEventRoundTripsAndParametersFollowTheState()
        {
            var clicked = new DFUEvent(DFUState.DFU_PREREQ_IS_DEVICE_ACTIVE_STEP2_WAITING, DFUEventType.event_button_click);
            // The state and the event type pack into one 16-bit value, and decoding that value
            // gives both back.
            Assert.Equal((ushort)0x0505, clicked.RawValue);
            var decoded = new DFUEvent((IntPtr)clicked.RawValue);
            Assert.Equal(DFUState.DFU_PREREQ_IS_DEVICE_ACTIVE_STEP2_WAITING, decoded.DFUState);
            Assert.Equal(DFUEventType.event_button_click, decoded.DFUEventType);

            var click = new DFUParameter(clicked, 0x4082, ButtonClickEvent.DFU_UI_BUTTON_EVENT_OK);
            // The device id fills the low 16 bits and the button event the high ones.
            Assert.Equal(0x00024082u, click.RawValue);
            Assert.Equal(0x4082u, click.DeviceId);
            Assert.Null(click.DFUStatus);

            var packet = new DFUParameter(new DFUEvent(DFUState.DFU_PACKET_STEP5_RESPONSE_WAITING, DFUEventType.event_dfu_status_update), (IntPtr)0x02000010);
            // Which fields are filled depends on the state: 0x02000010 in the packet-wait state
            // gives success and packet 16 (0x10), and no maximum or device id.
            Assert.Equal(DFUStatus.Dfu_Success, packet.DFUStatus);
            Assert.Equal(16, packet.PacketNumber);
            Assert.Null(packet.MaximumPacketNumber);
            Assert.Equal(0u, packet.DeviceId);

            var first = new DFUParameter(new DFUEvent(DFUState.DFU_SEND_FIRST_DFU_PACKET_STEP5, DFUEventType.event_state_machine_change), (IntPtr)0x05000100);
            // In the first-packet state, 0x05000100 instead gives a maximum of 256 (0x100) and no
            // packet number.
            Assert.Equal(256, first.MaximumPacketNumber);
            Assert.Null(first.PacketNumber);
        }
    }
}
