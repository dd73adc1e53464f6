/*
 * Unpacks a battery message parameter. The high 16 bits give a level clamped to at most 100 and
 * the low 16 bits give the status: 0x00500002 yields level 80 and status value 2.
 */
using System;
using System.Linq;

namespace FenleRix.IPC.Types
{
    public class BatteryInfo
    {
        public UInt32 BatteryLevel
        {
            get { return _batteryLevel; }
            set { _batteryLevel = Math.Max(0,Math.Min(100,value)); }
        }

        public BatteryInfo(IntPtr lParam)
        {
            BatteryLevel = (UInt32)((lParam.ToInt32() & 0xffff0000) >> 16);
            batteryStatus = (BatteryStatus)(lParam.ToInt32() & 0x0000ffff); 
        }

        public BatteryStatus batteryStatus;

        private UInt32 _batteryLevel;

    }
}
