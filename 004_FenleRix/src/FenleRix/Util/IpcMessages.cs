/*
 * Defines the data shapes that Json.NET fills from the JSON messages read off the pipe. Each
 * public field takes the JSON key of the same name. An absent key leaves its field at the default,
 * such as 0, false or null, and extra keys are ignored. MessageBase holds the id that picks the
 * concrete type, MessageDeviceBase adds the fields that identify a device, and each class under
 * MgrToUiMessages extends one of the two for one kind of message.
 */
using FenleRix.IPC.Types;
using System.IO.Pipes;
using FenleRix.IPC.Utility;


namespace FenleRix.Util
{
    public class MessageBase
    {
        /// <summary>
        /// The wire id; ProcessMessage first deserializes every message as this class to read it,
        /// then switches on it.
        /// </summary>
        public uint id;
    }

    public class MessageDeviceBase : MessageBase
    {
        public uint device_id;
        /// <summary>
        /// parent_receiver_id and slot_number are strings and go into the event args without being
        /// parsed.
        /// </summary>
        public string parent_receiver_id;
        public string slot_number;
    }

    namespace MgrToUiMessages 
    {
        public class DeviceArrival : MessageDeviceBase
        {
            public int device_type;
            public int extended_modelid;
            public bool device_support_type;
            public bool connection_status;
            /// <summary>
            /// connection_type and pairing_method are bytes, so a JSON number outside 0 to 255
            /// makes deserialization of the whole message fail.
            /// </summary>
            public byte connection_type;
            public byte pairing_method;
            public uint battery_status;
            public uint battery_level;
            public string device_name;
        }

        public class DeviceRemoval : MessageDeviceBase
        {
            public int device_type;
            public bool connection_status;
            public byte connection_type;
            public byte pairing_method;
        }

        public class BatteryStat : MessageDeviceBase
        {
            public uint battery_status;
            public uint battery_level;
        }

        public class ConnectivityStat : MessageDeviceBase
        {
            public bool conn_status;
        }

        public class FirmwareVer : MessageDeviceBase
        {
            /// <summary>
            /// Three ushort parts, each from 0 to 65535, from which ProcessMessage builds a
            /// FirmwareVersion.
            /// </summary>
            public ushort fw_version;
            public ushort fw_revision;
            public ushort fw_build;
        }

        public class HwndAck : MessageBase
        {
            public uint hwnd;
            public uint process_id;
        }

        public class SwapStat : MessageBase
        {
            public uint button_swap_state;
        }

        public class BlueToothRadioStat : MessageBase
        {
            public bool bt_radio_available;
            public bool ble_supported;
        }

        public class SwUpdate : MessageBase
        {
            public uint software_id_param;
            public uint software_id;
            public bool automatic_check;
            public uint update_result;
        }

        public class HostInfo : MessageDeviceBase
        {
            public uint number_of_hosts;
            public uint current_host;
            public uint[] cookies;
        }

        public class OpenLockStatus : MessageDeviceBase
        {
            public uint open_lock_state;
            public uint error;
            public string device_name;
        }

        /// <summary>
        /// Element type of CrosslinkDevices.devices; it is not a message in its own right, so it
        /// has no id.
        /// </summary>
        public class DeviceIdNamePair
        {
            public uint device_id;
            public string device_name;
        }

        public class CrosslinkDevices : MessageBase
        {
            public DeviceIdNamePair[] devices;
        }

        /// <summary>
        /// Element type of HostInfo1815Frame.hostsinfos; like HostInfo4531Object, it is nested
        /// inside a frame and has no id of its own.
        /// </summary>
        public class HostInfo1815Object
        {
            public uint host_index;
            public bool status;
            public uint bus_type;
            public uint name_len;
            public uint max_name_len;
            public string host_friendly_name;
            public int osType;
            public uint OSMajorVersion;
            public uint OSMinorVersion;
            public uint OSPatchVersion;
        }

        public class HostInfo1815Frame : MessageDeviceBase
        {
            public HostInfo1815Object[] hostsinfos;
            public int current_host_index;
        }

        public class HostInfo4531Object
        {
            public uint host_index;
            public bool status;
            public int os_type;
        }

        public class HostInfo4531Frame : MessageDeviceBase
        {
            public HostInfo4531Object[] hosts;
        }
        public class DPIInfo : MessageDeviceBase
        {
            public string profile_id;
        }
    }
}
