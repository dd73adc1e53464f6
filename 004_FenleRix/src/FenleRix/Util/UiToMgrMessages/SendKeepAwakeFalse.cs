/*
 * Parameterless message with the keep-awake-false id; PostToMgr sends it when keep-alive is off.
 */
using FenleRix.IPC.Message;

namespace FenleRix.Util.UiToMgrMessages
{
    public class SendKeepAwakeFalse : MessageBase
    {
        public uint intensity;

        public SendKeepAwakeFalse()
        {
            this.id = (uint) PipeMessages.LDEVICEMGR_KEEP_AWAKE_FALSE;
        }
    }
}
