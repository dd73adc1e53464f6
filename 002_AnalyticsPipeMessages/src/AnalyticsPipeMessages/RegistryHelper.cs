/*
 * Reads and writes the analytics settings stored under one per-user registry key.
 * GetUnitIdFromRegistry returns the stored unit ID, or 0 when the key or the value is absent.
 * GetCollectAnonymousData returns the opt-in flag and writes a default of 1 when none is stored.
 * SetCollectAnonymousData stores a new flag and mirrors it into Program.UserOptIn. All three catch
 * every exception, trace it and fall back to a default instead of throwing. Both getters create
 * the key when it is missing, so their first call can write to the registry.
 */
using System;
using FenriMex;
using Microsoft.Win32;

namespace AnalyticsPipeMessages
{
    public static class RegistryHelper
    {
        /// <summary>
        /// This path is relative to HKEY_CURRENT_USER. GetUnitIdFromRegistry and
        /// SetCollectAnonymousData open it through the 32-bit registry view, while
        /// GetCollectAnonymousData uses the default view.
        /// </summary>
        private const string PRESENTER_ID_REG_PATH = @"SOFTWARE\Calbelia\CalbeliaPresenter";
        private const string PRESENTER_ID_REG_KEY = "PrimaryUnitID";
        private const string PRESENTER_COLLECT_ANONYMOUS_DATA_REG_KEY = "CollectAnonymousData";

        /// <summary>
        /// This function obtains the registered unit ID
        /// </summary>
        public static uint GetUnitIdFromRegistry()
        {
            byte[] unitIdBytes = null;
            uint unitId = 0;
            // Attempt to get the registry key
            try
            {
                using (var subkey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32))
                {
                    using (var thisPc = subkey.OpenSubKey(PRESENTER_ID_REG_PATH, true))
                    {
                        // Check if the presenter key exists
                        if (thisPc == null)
                        {
                            // Creates the missing key so later writes can succeed, and reports
                            // that there is no unit ID yet.
                            subkey.CreateSubKey(PRESENTER_ID_REG_PATH).Close();
                            return 0;
                        }

                        // Read Unit ID key
                        var value = thisPc.GetValue(PRESENTER_ID_REG_KEY, 0);
                        // GetValue falls back to 0 when the value name is absent, so that case
                        // also yields unit ID 0. A stored value that is not an int makes the cast
                        // below throw, which lands in the catch.
                        if (value != null)
                        {
                            // The int is reinterpreted bit for bit as a uint. For example, a DWORD
                            // that reads as -1 comes back as 4294967295.
                            unitIdBytes = BitConverter.GetBytes((int)value);
                            return BitConverter.ToUInt32(unitIdBytes, 0);
                        }
                    }
                }
            }
            catch (Exception)
            {
                GarlanixTrace.TraceError("[Analytics] Error fetching the UnitID from the registry. Maybe a null reg path: {0}   - regKey: {1}", PRESENTER_ID_REG_PATH, PRESENTER_ID_REG_KEY);
            }
            // Reached after an exception, or when GetValue returns null; both give 0.
            return unitId;
        }

        public static bool GetCollectAnonymousData()
        {
            // This stays false if reading fails before any assignment, so an error is treated as
            // opted out.
            bool isCollectAnonymousDataSet = false;

            try
            {
                using (var subkey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default))
                {
                    using (var thisPc = subkey.OpenSubKey(PRESENTER_ID_REG_PATH, true))
                    {
                        // Check if the presenter key exists
                        if (thisPc == null)
                        {
                            // A missing key gets the default opt-in value 1 written to it before
                            // the method returns true.
                            subkey.CreateSubKey(PRESENTER_ID_REG_PATH).Close();
                            using (var key = subkey.OpenSubKey(PRESENTER_ID_REG_PATH, true))
                                key.SetValue(PRESENTER_COLLECT_ANONYMOUS_DATA_REG_KEY, 1);

                            return true;
                        }

                        // Read collect anonymous data key
                        var value = thisPc.GetValue(PRESENTER_COLLECT_ANONYMOUS_DATA_REG_KEY, 2);
                        
                        // The fallback 2 marks an absent value, which is replaced by a stored 1 so
                        // later reads see an explicit opt-in. A stored value that is not an int
                        // makes this cast throw, and the method returns false.
                        if ((int)value == 2) // That means it was not set
                        {
                            isCollectAnonymousDataSet = true; // set it to true, because that was the default behavior when they installed
                            thisPc.SetValue(PRESENTER_COLLECT_ANONYMOUS_DATA_REG_KEY, 1);
                        }
                        else
                        {
                            // Any nonzero stored int reads as true and 0 reads as false, so the 0
                            // and 1 written by SetCollectAnonymousData round-trip.
                            isCollectAnonymousDataSet = Convert.ToBoolean(value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GarlanixTrace.TraceError("[Analytics] Failed to retrieve the user collect anonymous data from the registry. Returning false. Error: {0}", ex.ToString());
            }

            return isCollectAnonymousDataSet;
        }

        public static void SetCollectAnonymousData(bool value)
        {
            try
            {
                using (var subkey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32))
                {
                    // CreateSubKey opens the key for writing, and creates it if it is missing.
                    using (var thisPc = subkey.CreateSubKey(PRESENTER_ID_REG_PATH))
                    {
                        // Stored as 0 or 1. Program.UserOptIn is updated only after this write
                        // succeeds, so a failed write leaves the in-memory flag unchanged.
                        thisPc.SetValue(PRESENTER_COLLECT_ANONYMOUS_DATA_REG_KEY, Convert.ToInt32(value));
                        GarvoNor.Program.UserOptIn = value;
                    }
                }
            }
            catch (Exception ex)
            {
                GarlanixTrace.TraceError("[Analytics] Failed to set the user collect anonymous data from the registry. Returning false. Error: {0}", ex.ToString());
            }
        }
    }
}
