/*
 * Single-byte codes for a device's kind, its connection and its pairing method, plus int codes for
 * a receiver's open-lock outcome and state.
 */
namespace FenleRix.IPC.Types
{
    public enum DeviceType : byte
    {
        Keyboard,
        RemoteControl,
        NumericKeypad,
        Mouse,
        Touchpad,
        Trackball,
        Presenter,
        Receiver,
        /// <summary>
        /// Last in implicit order, so Unknown is 8.
        /// </summary>
        Unknown
    }

    public enum ConnectionType : byte
    {
        USB,
        Unifying,
        Bluetooth,
        BLE,
        BleOverHid,
        Unknown,
        /// <summary>
        /// Bolt is 6 and comes after Unknown at 5, so Unknown is not the top value.
        /// </summary>
        Bolt
    }

    public enum OpenLockError
    {
        NoError,
        Timeout,
        UnsupportedDevice,
        TooManyDevices,
        ReceiverOutOfOTPMemory,
        DeviceOutOfOTPMemory,
        ConnectionSequenceTimeout
    }

    public enum OpenLockState
    {
        Closed,
        Open
    }

    public enum PairingMethodType : byte
    {
        Unifying,
        UnifyingReady,
    }
}
