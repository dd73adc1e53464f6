/*
 * Single-byte status codes for a firmware update: 0 to 4 for progress and generic results, 16 to
 * 34 for specific errors.
 */
namespace FenleRix.IPC.Types.DFU
{
    public enum DFUStatus : byte
    {
        No_Status = 0,
        Packet_Success = 1,
        Dfu_Success = 2,
        Cmd_In_Progress = 3,
        Generic_Error = 4,
        /// <summary>
        /// Values 5 to 15 are unused.
        /// </summary>
        Unknown_Error = 16,
        Bad_Power = 17,
        Unsupported_Fw_Entity = 18,
        Unsupported_Encryption_Mode = 19,
        Bad_Magic_String = 20,
        Erase_Failure = 21,
        Dfu_Not_Started = 22,
        Bad_Sequence_Number = 23,
        Unsupported_Cmd = 24,
        /// <summary>
        /// This is a separate code from Cmd_In_Progress, which is 3.
        /// </summary>
        Command_In_Progress = 25,
        Address_Size_Combo_Outtarange = 26,
        Unaligned_Address = 27,
        Bad_Size = 28,
        Missing_Program_Data = 29,
        Missing_Check_Data = 30,
        Data_Write_Failure = 31,
        Data_Verify_Failure = 32,
        Bad_Firmware = 33,
        Firmware_Check_Failure = 34,
    };
}
