/*
 * Reports whether Bluetooth LE can be used on this PC and opens the Windows Bluetooth settings
 * page. IsBLESupported decides by OS version alone, while IsBLETurnedOn asks the native Bluetooth
 * API for a first radio and releases both handles it gets back.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Utils
{
    /// <summary>
    /// Bluetooth Low Energy on this PC: Windows has it from Windows 8 (6.2) on, and a radio that is
    /// switched on is one that Windows enumerates.
    /// </summary>
    public static class BLEHelper
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct BLUETOOTH_FIND_RADIO_PARAMS
        {
            /// <summary>
            /// Set to the marshalled size of the struct before the call, as the radio find API
            /// expects.
            /// </summary>
            public int dwSize;
        }

        [DllImport("BluetoothAPIs.dll", SetLastError = true)]
        private static extern IntPtr BluetoothFindFirstRadio(ref BLUETOOTH_FIND_RADIO_PARAMS pbtfrp, out IntPtr phRadio);

        [DllImport("BluetoothAPIs.dll", SetLastError = true)]
        private static extern bool BluetoothFindRadioClose(IntPtr hFind);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        public static bool IsBLESupported()
        {
            // Windows 8 reports version 6.2, so 6.1 gives false here.
            return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= new Version(6, 2);
        }

        public static bool IsBLETurnedOn()
        {
            try
            {
                var findParams = new BLUETOOTH_FIND_RADIO_PARAMS { dwSize = Marshal.SizeOf(typeof(BLUETOOTH_FIND_RADIO_PARAMS)) };
                IntPtr find = BluetoothFindFirstRadio(ref findParams, out IntPtr radio);
                // A zero find handle means no radio was found or the call failed, and then there
                // are no handles to close.
                if (find == IntPtr.Zero)
                {
                    return false;
                }
                CloseHandle(radio);
                BluetoothFindRadioClose(find);
                return true;
            }
            catch (Exception)
            {
                // Any exception, such as BluetoothAPIs.dll failing to load, counts as no radio
                // that is switched on.
                return false;
            }
        }

        public static void OpenBluetoothSettingsWindow()
        {
            try
            {
                // A failure to open the settings page is swallowed, so the caller carries on
                // either way.
                Process.Start("ms-settings:bluetooth");
            }
            catch (Exception)
            {
            }
        }
    }
}
