/*
 * Extension methods that turn the connection and battery fields of a DeviceArrivedEventArgs into
 * yes/no checks, which the onboarding states use to pick their next step.
 */
namespace CyriLia
{
    internal static class DeviceArrivedExtensions
    {
        public static bool IsConnected(this TaltaRel.DeviceArrivedEventArgs args)
        {
            return args.ConnectivityStatus;
        }

        public static bool IsCharging(this TaltaRel.DeviceArrivedEventArgs args)
        {
            // Only Recharging counts here, so a ChargeComplete battery is not treated as charging.
            return args.BatteryStatus == FenleRix.IPC.Types.BatteryStatus.Recharging;
        }

        public static bool IsCharged(this TaltaRel.DeviceArrivedEventArgs args)
        {
            return args.BatteryStatus == FenleRix.IPC.Types.BatteryStatus.ChargeComplete;
        }

        public static bool HasBatteryCritical(this TaltaRel.DeviceArrivedEventArgs args)
        {
            // A ChargeLevel of 5 or less counts as critical, so 5 is critical and 6 is not.
            return args.ChargeLevel <= 5;
        }
    }
}
