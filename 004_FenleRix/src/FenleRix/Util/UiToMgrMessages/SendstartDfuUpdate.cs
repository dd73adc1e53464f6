using FenleRix.IPC.Message;

namespace FenleRix.Util.UiToMgrMessages
{
    public class SendstartDfuUpdate : MessageBase
    {
        /// <summary>
        /// Id 46. The argument is unused, so callers must set bootloader themselves.
        /// </summary>
        public SendstartDfuUpdate(bool bootloader)
        {
            this.id = 46U;
        }

        public bool bootloader { get; set; }
    }
}
