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
            // Only Charging counts here, so a FullyCharged battery is not treated as charging.
            return args.BatteryStatus == FenleRix.IPC.Types.BatteryStatus.Charging;
        }

        public static bool IsCharged(this TaltaRel.DeviceArrivedEventArgs args)
        {
            return args.BatteryStatus == FenleRix.IPC.Types.BatteryStatus.FullyCharged;
        }

        public static bool HasBatteryCritical(this TaltaRel.DeviceArrivedEventArgs args)
        {
            // The bound is inclusive: a level of 5 counts as critical, 6 does not.
            return args.ChargeLevel <= 5;
        }
    }
}
