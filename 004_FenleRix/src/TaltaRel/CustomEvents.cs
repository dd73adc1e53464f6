/*
 * Defines argument objects for routed events about devices, firmware and software updates, and
 * host and receiver settings. Every type derives from RoutedEventArgs and only stores values set
 * by its constructors or initializers; none raises an event. Several types chain short
 * constructors into longer ones, so properties that an overload does not take keep their defaults,
 * such as 0, false or null.
 */
using FenleRix.IPC.Message;
using FenleRix.IPC.Types;
using FenleRix.IPC.Types.DFU;
using FenleRix.Util.MgrToUiMessages;
using System;
using System.Windows;

namespace TaltaRel
{
    #region HID_Events
    /// <summary>
    /// The constructors chain from one to four arguments; the one-argument form leaves DeviceId and
    /// ChargeLevel at 0 and Status at its default value.
    /// </summary>
    public class BatteryStatusChangedEventArgs : RoutedEventArgs
    {
        public uint DeviceId { get; set; }       
        public BatteryStatus Status { get; set; }
        public uint ChargeLevel { get; set; }
        public string SlotNumber { get; set; }

        public BatteryStatusChangedEventArgs(string uniqueId)
        {
            // The uniqueId argument is stored as SlotNumber; the class has no separate unique id
            // property.
            SlotNumber = uniqueId;
        }

        public BatteryStatusChangedEventArgs(string uniqueId, uint devId) : this(uniqueId)
        {
            DeviceId = devId;
        }

        public BatteryStatusChangedEventArgs(string uniqueId, uint devId, BatteryStatus stat, uint level) : this(uniqueId, devId)
        {
            Status = stat;
            ChargeLevel = level;
        }
    }

    /// <summary>
    /// It has no parameterized constructor, so ControlId and IsStart are set through object
    /// initializers. They form the same control id and start flag pair that
    /// AnalyticsProcessor.HandleKeystroke takes.
    /// </summary>
    public class NotifyFeatureEventArgs : RoutedEventArgs
    {
        public int ControlId { get; set; }
        public bool IsStart { get; set; }
    }

    public class PingEventArgs : RoutedEventArgs
    {
        public int Ping{ get; set; }
    }

    #region DFU Events
    /// <summary>
    /// DFUArrivedArgs carries no data, and each of the other DFU types below holds a single int, so
    /// the event kind itself carries most of the message.
    /// </summary>
    public class DFUArrivedArgs : RoutedEventArgs
    {
        public DFUArrivedArgs()
        {

        }
    }

    public class DFUProgressChangedArgs : RoutedEventArgs
    {
        public int progressLevel { get; set; }
    }

    public class DFUStatusArgs : RoutedEventArgs
    {
        public int StatusCode { get; set; }
    }

    public class DFUErrorArgs : RoutedEventArgs
    {
        public int ErrorLevel { get; set; }
    }
    #endregion
    #endregion

    #region Device_UI_Events
    
    /// <summary>
    /// Chains like the battery type: the one-argument form sets only SlotNumber, leaving Status
    /// false and DeviceId 0, and the five-argument form adds the connection and pairing types.
    /// </summary>
    public class ConnectivityStatusChangedEventArgs : RoutedEventArgs
    {
        public uint DeviceId { get; set; }
        public string SlotNumber { get; set; }
        public ConnectionType ConnectivityType { get; set; }
        public PairingMethodType PairingType { get; set; }
        public bool Status { get; set; }

        public ConnectivityStatusChangedEventArgs(string uniqueId)
        {
            SlotNumber = uniqueId;
        }

        public ConnectivityStatusChangedEventArgs(string uniqueId, bool stat, uint devId) : this(uniqueId)
        {
            Status = stat;
            DeviceId = devId;
        }

        public ConnectivityStatusChangedEventArgs(string uniqueId, bool stat, uint devId, ConnectionType conType, PairingMethodType pairType) : this(uniqueId, stat, devId)
        {
            ConnectivityType = conType;
            PairingType = pairType;
        }
    }
    
    /// <summary>
    /// Its one constructor sets all four properties, taking the receiver id before the slot.
    /// </summary>
    public class FirmwareVersionChangedEventArgs : RoutedEventArgs
    {
        public uint DeviceId { get; set; }
        public string Version { get; set; }
        public string ParentReceiverId { get; set; }
        public string SlotNumber { get; set; }

        public FirmwareVersionChangedEventArgs(uint devId, string ver, string parentReceiverId, string slotNumber)
        {
            DeviceId = devId;
            Version = ver;

            ParentReceiverId = parentReceiverId;
            SlotNumber = slotNumber;
        }
    }

    public class DeviceArrivedEventArgs : RoutedEventArgs
    {
        public uint DeviceId { get; set; }
        public int ExtendedModelId { get; set; }
        public DeviceType DeviceType { get; set; }
        public bool ConnectivityStatus { get; set; }
        public bool DeviceSupported { get; set; }
        public ConnectionType ConnectivityType { get; set; }
        public PairingMethodType PairingType { get; set; }
        public BatteryStatus BatteryStatus { get; set; }
        public uint ChargeLevel { get; set; }
        public string DeviceName { get; set; }
        public string ParentReceiverId { get; set; }
        public string SlotNumber { get; set; }

        /// <summary>
        /// Sets only DeviceId; DeviceName, ParentReceiverId and SlotNumber stay null and the flags
        /// stay false.
        /// </summary>
        public DeviceArrivedEventArgs(uint devId)
        {
            DeviceId = devId;
        }        
        
        /// <summary>
        /// Sets BatteryStatus to Unknown and ChargeLevel to 0 explicitly, so args built without
        /// battery data report an unknown state; DeviceSupported stays false and DeviceName stays
        /// null.
        /// </summary>
        public DeviceArrivedEventArgs(uint devId,int extendedModelId, DeviceType devType, bool connStat, ConnectionType conType, PairingMethodType pairType, string parentReceiverId, string slotNumber)
        {
            DeviceId = devId;
            ExtendedModelId = extendedModelId;
            DeviceType = devType;
            ConnectivityStatus = connStat;
            ConnectivityType = conType;
            PairingType = pairType;
            ChargeLevel = 0;
            BatteryStatus = BatteryStatus.Unknown;
            ParentReceiverId = parentReceiverId;
            SlotNumber = slotNumber;
        }
        
        /// <summary>
        /// Runs the eight-argument constructor first, then overwrites its battery placeholders with
        /// the given status and charge and adds the name and the supported flag.
        /// </summary>
        public DeviceArrivedEventArgs(uint devId,int extendedModelId, DeviceType devType, bool connStat, ConnectionType conType, PairingMethodType pairType,
            BatteryStatus battStat, uint chargeLevel, string deviceName,bool deviceSupported, string parentReceiverId, string slotNumber) : this(devId, extendedModelId, devType, connStat, conType, pairType, parentReceiverId, slotNumber)
        {
            ExtendedModelId = extendedModelId;
            BatteryStatus = battStat;
            ChargeLevel = chargeLevel;
            DeviceSupported = deviceSupported;
            DeviceName = deviceName;
        }

    }

    /// <summary>
    /// Mirrors the arrival type without battery or model fields; its connection flag is named
    /// ConnectionStatus, where DeviceArrivedEventArgs uses ConnectivityStatus.
    /// </summary>
    public class DeviceDepartedEventArgs : RoutedEventArgs
    {
        public uint DeviceId { get; set; }
        public DeviceType DeviceType { get; set; }
        public bool ConnectionStatus { get; set; }
        public ConnectionType ConnectivityType { get; set; }
        public PairingMethodType PairingType { get; set; }
        public string ParentReceiverId { get; set; }
        public string SlotNumber { get; set; }

        /// <summary>
        /// The empty constructor is the target that both other overloads chain to.
        /// </summary>
        public DeviceDepartedEventArgs() { }
        public DeviceDepartedEventArgs(uint devId) : this()
        {
            this.DeviceId = devId;
        }

        public DeviceDepartedEventArgs(uint devId, DeviceType devType, bool conStatus, ConnectionType conType, PairingMethodType pairType, string parentReceiverId, string slotNumber) : this()
        {
            this.DeviceId = devId;
            this.DeviceType = devType;
            this.ConnectionStatus = conStatus;
            this.ConnectivityType = conType;
            this.PairingType = pairType;
            this.ParentReceiverId = parentReceiverId;
            this.SlotNumber = slotNumber;
        }
    }

    /// <summary>
    /// This type and EnumerateDeviceEndEventArgs carry no data; only the event raised with them
    /// tells the two apart.
    /// </summary>
    public class EnumerateDeviceBeginEventArgs : RoutedEventArgs
    {
        public EnumerateDeviceBeginEventArgs()
        {
        }

    }
    public class EnumerateDeviceEndEventArgs : RoutedEventArgs
    {
        public EnumerateDeviceEndEventArgs()
        {
        }

    }

    #endregion
        #region General_Events
    public class SoftwareUpdateResultsEventArgs : RoutedEventArgs
    {
        public uint SwIdParameter { get; set; }
        public SoftwareUpdateId SwId { get; set; }
        public SoftwareUpdateResult Result { get; set; }
        public Boolean AutomaticCheck { get; set; }

        public SoftwareUpdateResultsEventArgs() : base()
        {

        }
        /// <summary>
        /// The four-argument constructor takes automaticCheck before the result, unlike the
        /// property order, so positional callers must follow the parameter list.
        /// </summary>
        public SoftwareUpdateResultsEventArgs(uint swIdParameter, SoftwareUpdateId swId, Boolean automaticCheck, SoftwareUpdateResult res) : this()
        {
            SwIdParameter = swIdParameter;
            SwId = swId;
            AutomaticCheck = automaticCheck;
            Result = res;
        }
    }

    /// <summary>
    /// The packet counts are stored as given, with nothing tying CurPacketCount to MaxPacketCount;
    /// cur 50 and max 200 give a 25 percent ratio, and a max of 0 gives no ratio.
    /// </summary>
    public class FirmwareUpdateStatusEventArgs : RoutedEventArgs
    {
        public uint DeviceId { get; set; }
        public DFUState State { get; set; }
        public int MaxPacketCount { get; set; }
        public int CurPacketCount { get; set; }

        public FirmwareUpdateStatusEventArgs() : base()
        {

        }
        public FirmwareUpdateStatusEventArgs(uint devId, DFUState state, int max, int cur) : this()
        {
            DeviceId = devId;
            State = state;
            MaxPacketCount = max;
            CurPacketCount = cur;
        }
    }

    public class ButtonSwapStateEventArgs: RoutedEventArgs
    {
        public GlobalButtonSwapState State { get; set; }

        /// <summary>
        /// The parameterless form leaves State at the enum's default value.
        /// </summary>
        public ButtonSwapStateEventArgs() : base()
        {

        }

        public ButtonSwapStateEventArgs(GlobalButtonSwapState state) : this()
        {
            State = state;
        }
    }

    public class BluetoothRadioStatusEventArgs : RoutedEventArgs
    {
        public Boolean Available { get; set; }
        public Boolean BLE_Supported { get; set; }
        /// <summary>
        /// This form leaves BLE_Supported false.
        /// </summary>
        public BluetoothRadioStatusEventArgs(Boolean avail)
        {
            Available = avail;
        }

        /// <summary>
        /// Sets both radio flags.
        /// </summary>
        public BluetoothRadioStatusEventArgs(Boolean avail, Boolean isBLESupported)
        {
            Available = avail;
            BLE_Supported = isBLESupported;
        }
    }

    /// <summary>
    /// Data is a public field set by the constructor and writable afterwards, the same pattern as
    /// the crosslink and host info frame types below.
    /// </summary>
    public class HostSwitchUpdatedEventArgs : RoutedEventArgs
    {
        public HostInfo Data;
        public HostSwitchUpdatedEventArgs(HostInfo hostObj)
        {
            Data = hostObj;
        }
    }

    public class DpiShiftUpdatedEventArgs : RoutedEventArgs
    {
        public uint DeviceId { get; set; }
        public string ProfileGuid { get; set; }

        /// <summary>
        /// The profile arrives as a string id and is stored without parsing.
        /// </summary>
        public DpiShiftUpdatedEventArgs(uint devId, string profile_guid)
        {
            DeviceId = devId;
            ProfileGuid = profile_guid;
        }
    }
    public class ReceiverOpenLockErrorEventArgs : RoutedEventArgs
    {
        public OpenLockState State { get; set; }
        public OpenLockError Error { get; set; }

        public string ParentReceiverId { get; set; }

        public string SlotNumber { get; set; }

        public string DeviceName { get; set; }

        public uint DeviceId { get; set; }

        /// <summary>
        /// The constructor takes the device id before the name, the reverse of the property order,
        /// so positional callers must match this list.
        /// </summary>
        public ReceiverOpenLockErrorEventArgs(OpenLockState state, OpenLockError error, string parentReceiverId, string slotNumber, uint deviceId, string deviceName)
        {
            State = state;
            Error = error;
            ParentReceiverId = parentReceiverId;
            SlotNumber = slotNumber;
            DeviceId = deviceId;
            DeviceName = deviceName;
        }
    }

    public class CrosslinkDevicesUpdatedEventArgs : RoutedEventArgs
    {
        public CrosslinkDevices Data;
        public CrosslinkDevicesUpdatedEventArgs(CrosslinkDevices xLinkDevsObj)
        {
            Data = xLinkDevsObj;
        }
    }

    /// <summary>
    /// Carries no data; the event alone signals the change.
    /// </summary>
    public class GlobalSettingsUpdatedEventArgs : RoutedEventArgs
    {
        public GlobalSettingsUpdatedEventArgs()
        {
        }
    }

    public class HostInfo1815EventArgs : RoutedEventArgs
    {
        public HostInfo1815Frame Data;
        public HostInfo1815EventArgs(HostInfo1815Frame data)
        {
            Data = data;
        }
    }

    public class HostInfo4531EventArgs : RoutedEventArgs
    {
        public HostInfo4531Frame Data;
        public HostInfo4531EventArgs(HostInfo4531Frame data)
        {
            Data = data;
        }
    }

    #endregion
}
