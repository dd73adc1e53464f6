/*
 * DFU start request. Its bootloader flag is a public property, so Newtonsoft.Json serializes it as
 * "bootloader" alongside the id.
 */
using FenleRix.IPC.Message;

namespace FenleRix.Util.UiToMgrMessages
{
    public class SendstartDfuUpdate : MessageBase
    {
        /// <summary>
        /// Id 46.
        /// </summary>
        public SendstartDfuUpdate(bool bootloader)
        {
            this.id = (uint) PipeMessages.LDEVICEMGR_DFU_START_UPGRADE;
            this.bootloader = bootloader;
        }

        public bool bootloader { get; set; }
    }
}
