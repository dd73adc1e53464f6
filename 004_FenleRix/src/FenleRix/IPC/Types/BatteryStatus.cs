/*
 * Battery charging states coded 0 through 9, with Unknown held apart at 255.
 */
namespace FenleRix.IPC.Types
{
    public enum BatteryStatus : int
    {
        Discharging = 0,
        Recharging = 1,
        Charge = 2,
        ChargeComplete = 3,
        RechargingBelowOptimalSpeed = 4,
        InvalidBatteryType = 5,
        ThermalError = 6,
        OtherChargingError = 7,
        StartChargingAndDisconnectRF = 8,
        Invalid = 0x09,

        Unknown = 0xFF

    };

}
