/*
 * Resolves the folders the rest of the program reads and writes. Two are built from the roaming
 * application-data folder, one from the location of the assembly holding this class, and three
 * from string values under the CalreTix key in HKEY_LOCAL_MACHINE. GetVersion and GetFolderPath
 * each open that key themselves and close it when done, so they share no state and need no call
 * order. A missing key or value yields null, so callers must check the result before building
 * paths from it.
 */
using System;
using System.Reflection;
using System.IO;
using Microsoft.Win32;

namespace Calbelia
{
    public class SpecialFolder
    {
        #region Public functions and constants

        /// <summary>
        /// MainAppLocation, InstallLocation and DevicesLocation are read from the registry and can
        /// be null. The other ids are computed from the user profile or the running assembly.
        /// </summary>
        public enum SpecialFolderId
        {
            AppUserSettings,    // Path to user settings
            CurrentAppLocation, // Path of current App running location
            MainAppLocation,    // Path of the main app running location
            InstallLocation,    // Path of the installation
            DevicesLocation,    // Path of the devices location
            UserDevicesLocation,// Path of the user devices location
        }

        // Function returns version of installed LP
        public static string GetVersion()
        {
            // Open registry for CalreTix		
            RegistryKey regKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Calbelia\\CalreTix");

            // Return the version number, or null when the key does not exist
            using (regKey)
                return (string)regKey?.GetValue("version");
        }

        // Function to return the path based on the Special Folder ID passed.
        public static string GetFolderPath(SpecialFolderId folder)
        {
            // Each branch assigns only on success, so outPath stays null for any id whose source
            // is absent.
            string outPath = null;
            switch (folder)
            {
                case SpecialFolderId.AppUserSettings:
                    {
                        // Appends two subfolders to the roaming application-data folder: a base of
                        // R gives R\GarlanixShrd\CalreTix. The folder is not created here.
                        outPath = string.Format("{0}\\GarlanixShrd\\CalreTix", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                    }
                    break;
                case SpecialFolderId.CurrentAppLocation:
                    {
                        // This is the directory of the assembly that contains this class, which
                        // can differ from the main executable's folder when another application
                        // loads it.
                        outPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    }
                    break;
                case SpecialFolderId.MainAppLocation:
                    {
                        RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Calbelia\\CalreTix");
                        if (key != null)
                        {
                            try
                            {
                                // Joins MainAppPath, a fixed Software segment and the installed
                                // version: D:\App, Software\ and 2.1 give D:\App\Software\2.1. A
                                // missing value is null, which makes Path.Combine throw, and the
                                // catch leaves outPath null.
                                outPath = Path.Combine((string)key.GetValue("MainAppPath"), @"Software\", (string)key.GetValue("version"));
                            }
                            catch
                            {
                                // ignore.
                            }
                            // Runs after the try so the key is released whether or not reading
                            // succeeded.
                            key.Close();
                        }
                    }
                    break;
                case SpecialFolderId.InstallLocation:
                    {
                        RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Calbelia\\CalreTix");
                        if (key != null)
                        {
                            try
                            {
                                // A missing InstallLocation value yields null without any
                                // exception.
                                outPath = (string)key.GetValue("InstallLocation");
                            }
                            catch
                            {
                                // ignore.
                            }
                            key.Close();
                        }
                    }
                    break;
                case SpecialFolderId.DevicesLocation:
                    {
                        RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Calbelia\\CalreTix");
                        if (key != null)
                        {
                            try
                            {
                                outPath = (string)key.GetValue("DevicesFilePath");
                            }
                            catch
                            {
                                // ignore.
                            }
                            key.Close();
                        }
                    }
                    break;
                case SpecialFolderId.UserDevicesLocation:
                    {
                        // Uses the same base as AppUserSettings plus a Devices subfolder, so it is
                        // per-user, while DevicesLocation comes from the machine-wide registry.
                        outPath = string.Format("{0}\\GarlanixShrd\\CalreTix\\Devices", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                    }
                    break;

                // An integer cast to the enum that matches no member lands here, and the method
                // returns null.
                default:
                    break;
            }
            return outPath;
        }

        #endregion
    }
}
