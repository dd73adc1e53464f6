/*
 * Numbers the message kinds and the software-update, primary-enumeration and button-swap codes.
 * Each enum starts at zero, and most members take the previous value plus one, so a member's
 * position fixes its number. PipeMessages is the only uint-based enum here; the others are int.
 */
namespace FenleRix.IPC.Message
{
    public enum PipeMessages : uint
    {
        WM_APP = 0,

        /// <summary>
        /// Implicit numbering starts at 1 here, so LDEVICEMGR_UI_HWND_SET is 9, just before the
        /// explicit 10.
        /// </summary>
        LDEVICEMGR_DEVICE_ARRIVAL,
        LDEVICEMGR_DEVICE_REMOVAL,
        LDEVICEMGR_ENUMERATE_DEVICES,
        LDEVICEMGR_ENUMERATE_DEVICES_BEGIN,
        LDEVICEMGR_ENUMERATE_DEVICES_END,
        LDEVICEMGR_CORE_SETTINGS_UPDATED,
        LDEVICEMGR_QUERY_BATTERY_STATUS,
        LDEVICEMGR_BATTERY_STATUS,
        LDEVICEMGR_UI_HWND_SET,
        /// <summary>
        /// The explicit values in this enum agree with the implicit count; for example, ACK is 10
        /// either way. C# accepts duplicate enum values, so inserting an unnumbered member before
        /// an explicit one would move the preceding member onto the same number with no compiler
        /// error.
        /// </summary>
        LDEVICEMGR_UI_HWND_ACK = 10,
        LDEVICEMGR_CONNECTION_STATUS,
        LDEVICEMGR_QUERY_FIRMWARE_VERSION,
        LDEVICEMGR_FIRMWARE_VERSION,
        LDEVICEMGR_CHECK_SOFTWARE_UPDATE,
        LDEVICEMGR_SOFTWARE_UPDATE_RESULT = 15,

        LDEVICEMGR_GET_GLOBAL_BUTTON_SWAP_STATE,
        LDEVICEMGR_SET_GLOBAL_BUTTON_SWAP_STATE,
        LDEVICEMGR_SET_DFU_STATE,
        LDEVICEMGR_QUERY_BLUETOOTH_RADIO_STATUS,
        LDEVICEMGR_BLUETOOTH_RADIO_STATUS = 20,
        LDEVICEMGR_SET_DEBUG_HWND = 21,
        LDEVICEMGR_CONTROL_KEY_STATE_CHANGED = 22,
        LDEVICEMGR_PRIMARY_ENUMERATION_STATUS = 23,
        LDEVICEMGR_1814_HOSTSWITCH_GETHOSTINFO = 24,

        LDEVICEMGR_DPI_SETTING_CHANGED = 25,
        LDEVICEMGR_1814_HOSTSWITCH_CLEAR_COOKIE = 26,
        /// <summary>
        /// Value 27 is unused: CLEAR_COOKIE is 26 and this member jumps to 28.
        /// </summary>
        LDEVICEMGR_RECEIVER_OPEN_LOCK = 28,
        LDEVICEMGR_RECEIVER_OPEN_LOCK_ERROR = 29,
        LDEVICEMGR_RECEIVER_CLOSE_LOCK = 30,

        /// <summary>
        /// Counting resumes from CLOSE_LOCK's 30, giving 31 here and 34 for GETHOSTINFOS, just
        /// before the explicit 35.
        /// </summary>
        LDEVICEMGR_SOFTWARE_CROSSLINK_DEVICES,
        LDEVICEMGR_QUERY_SOFTWARE_CROSSLINK_DEVICES,
        LDEVICEMGR_UNKNOWN_UPGRADE,
        LDEVICEMGR_1815_HOSTSINFOS_GETHOSTINFOS,
        LDEVICEMGR_1815_HOSTSINFOS_SET_HOST_FRIENDLY_NAME = 35,
        LDEVICEMGR_1815_HOSTSINFOS_MOVE_HOST,
        LDEVICEMGR_1815_HOSTSINFOS_DELETE_HOST,
        LDEVICEMGR_4531_MULTIPLATFORM_GET_PLATFORM_INFO,
        LDEVICEMGR_APPTABLE_SETTINGS_UPDATED,
        LDEVICEMGR_FEATURE = 40,

        LDEVICEMGR_HAPTIC_FEEDBACK,
        LDEVICEMGR_KEEP_AWAKE_TRUE,
        LDEVICEMGR_KEEP_AWAKE_FALSE,
        LDEVICEMGR_PING,
        LDEVICEMGR_DFU_NEW_ARRIVED = 45,
        LDEVICEMGR_DFU_START_UPGRADE,
        LDEVICEMGR_DFU_UPGRADE_PROGRESS_CHANGDED,
        LDEVICEMGR_DFU_ERROR,
        LDEVICEMGR_DFU_STATUS,

        /// <summary>
        /// PRESENTATION_STARTED is 50, following DFU_STATUS at 49.
        /// </summary>
        LDEVICEMGR_PRESENTATION_STARTED,
        LDEVICEMGR_PRESENTATION_OVER,
        LDEVICEMGR_ONBOARDING_STATE,
        LDEVICEMGR_SHOW_UI,
        LDEVICEMGR_DOUBLE_CLICK_EVENT,

        /// <summary>
        /// BATTERY_STATUS_CRITICAL is 55, so REPORT_DFU_UPTO_DATE ends the enum at 58.
        /// </summary>
        LDEVICEMGR_BATTERY_STATUS_CRITICAL,
        LDEVICEMGR_REPORT_CURSOR_STATUS,
        LDEVICEMGR_REPORT_DFU_STARTED,
        LDEVICEMGR_REPORT_DFU_UPTO_DATE
    }

    public enum SoftwareUpdateId : int
    {
        Software = 0,
        DeviceFirmware,
        DeviceVideo,
        DeviceImage,
        Unifying,

        ExistingPackages,
        FullSoftware,

        /// <summary>
        /// Seven members come before it, so UnknownDevice is 7.
        /// </summary>
        UnknownDevice
    };

    public enum SoftwareUpdateResult : int
    {
        NoUpdateAvailable = 0,
        DownloadSuccess,
        DownloadFailure,
        InstallSuccess,
        InstallFailure,

        DownloadInProgress,
        InstallInProgress,
        NoInternetConnection,
        ReadyForInstallation,
        NoneReadyForInstallation,

        PendingUpdatesInstallComplete,
        InstallCancelled,
        PendingUpdatesSkipped,
        ForceInstallUpdate,
        /// <summary>
        /// Fifteen members counted from 0 make InstallRequiresElevation 14.
        /// </summary>
        InstallRequiresElevation
    };

    public enum PrimaryEnumerationStatus : int
    {
        NotRequested = 0,
        Requested,
        Completed
    }

    public enum GlobalButtonSwapState : int
    {
        Original = 0,
        Swapped
    }
}
