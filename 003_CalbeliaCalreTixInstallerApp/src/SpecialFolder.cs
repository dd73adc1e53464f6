/*
 * Maps each SpecialFolderId value to a directory path: a subfolder of the roaming application data
 * folder, the folder of the running assembly, or a string read from one HKEY_LOCAL_MACHINE key for
 * the install and devices locations. Callers get null whenever no path can be found.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace Calbelia.CalreTix.InstallerApp
{
    public class SpecialFolder
    {
        public enum SpecialFolderId
        {
            AppUserSettings = 0,
            CurrentAppLocation = 1,
            InstallLocation = 2,
            DevicesLocation = 3
        }

        /// <summary>
        /// Returns null for an id outside the four listed values and for a missing registry key or
        /// value. It also returns null for a registry value that is not a string, because that cast
        /// throws and the catch swallows it.
        /// </summary>
        public static string GetFolderPath(SpecialFolderId folder)
        {
            string path = null;
            switch (folder)
            {
                case SpecialFolderId.AppUserSettings:
                    path = string.Format(@"{0}\GarlanixShrd\FenleRix", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                    break;
                case SpecialFolderId.CurrentAppLocation:
                    path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    break;
                case SpecialFolderId.InstallLocation:
                    RegistryKey regKey = null;
                    regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Calbelia\FenleRix");
                    if (regKey != null)
                    {
                        try
                        {
                            path = (string)regKey.GetValue("InstallLocation");
                        }
                        catch
                        {
                        }
                        // Close sits after the try/catch, so the key is closed whether or not the
                        // read failed.
                        regKey.Close();
                    }
                    break;
                case SpecialFolderId.DevicesLocation:
                    RegistryKey regKey2 = null;
                    regKey2 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Calbelia\FenleRix");
                    if (regKey2 != null)
                    {
                        try
                        {
                            path = (string)regKey2.GetValue("DevicesFilePath");
                        }
                        catch
                        {
                        }
                        regKey2.Close();
                    }
                    break;
            }
            return path;
        }
    }
}
