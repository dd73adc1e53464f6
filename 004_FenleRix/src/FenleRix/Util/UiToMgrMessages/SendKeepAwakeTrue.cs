/*
 * Parameterless message with the keep-awake-true id; PostToMgr sends it when keep-alive is on.
 */
using FenleRix.IPC.Message;

namespace FenleRix.Util.UiToMgrMessages
{
    public class SendKeepAwakeTrue : MessageBase
    {
        public uint intensity;

        public SendKeepAwakeTrue()
        {
            this.id = (uint) PipeMessages.LDEVICEMGR_KEEP_AWAKE_TRUE;
        }
    }
}
