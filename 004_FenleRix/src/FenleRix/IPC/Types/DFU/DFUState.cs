/*
 * Enumerates the button clicks, event kinds and step-by-step states of a device firmware update;
 * event kinds and states each fit in one byte.
 */
namespace FenleRix.IPC.Types.DFU
{
    public enum ButtonClickEvent : ushort
    {
        DFU_UI_BUTTON_EVENT_ABORT = 0,
        DFU_UI_BUTTON_EVENT_RETRY,
        DFU_UI_BUTTON_EVENT_OK
    };

    public enum DFUEventType : byte
    {
            /// <summary>
            /// Implicit from 0, so event_dfu_status_update is 7.
            /// </summary>
            event_device_arrival,
            event_device_removal,
            event_device_connect,
            event_device_disconnect,
            event_state_machine_change,
            event_button_click,
            event_fw_version_changed,
            event_dfu_status_update,
    };

    public enum DFUState : byte 
    {
        /// <summary>
        /// Values 0 to 9 cover the welcome page, the prerequisite checks and entering DFU mode.
        /// Values 10 to 15 are unused because transferring starts at 16.
        /// </summary>
        DFU_WELCOME_PAGE_STEP0 = 0,
        DFU_EXIT_FROM_WELCOME_PAGE = 1,
        DFU_PREREQ_IS_DEVICE_PAIRED_STEP1 = 2,
        DFU_PREREQ_IS_DEVICE_PAIRED_STEP1_WAITING = 3,
        DFU_PREREQ_IS_DEVICE_ACTIVE_STEP2 = 4,
        DFU_PREREQ_IS_DEVICE_ACTIVE_STEP2_WAITING = 5,
        DFU_PREREQ_IS_DEVICE_BATTERY_OK_STEP3 = 6,
        DFU_PREREQ_FW_VERSION_CHECK_STEP3_PLUS = 7,
        DFU_ENTER_DFU_MODE_STEP4 = 8,
        DFU_ENTER_DFU_MODE_STEP4_WAITING = 9,

        // Start transferring
        DFU_SEND_FIRST_DFU_PACKET_STEP5 = 16,

        // Waiting for the response of transferring
        DFU_PACKET_STEP5_RESPONSE_WAITING = 17,

        DFU_ABORT_INTERNAL_ERROR = 18,

        // Low battery during transferring
        DFU_ABORT_LOW_BATTERY_ERROR = 19,

        DFU_ABORT_START_FAILED_ERROR = 20,

        DFU_SUCCESS = 21,

        DFU_ABORT = 22,
        /// <summary>
        /// DFU_DONE is 23; the unnumbered last member follows DFU_ABORT_FW_VERSION_UPTO_DATE at 24,
        /// so it is 25.
        /// </summary>
        DFU_DONE = 23,

        // current FW version is up to date
        DFU_ABORT_FW_VERSION_UPTO_DATE = 24,

        // Device is in BLE mode
        DFU_BLE_MODE_NOT_SUPPORTED
    };
}
