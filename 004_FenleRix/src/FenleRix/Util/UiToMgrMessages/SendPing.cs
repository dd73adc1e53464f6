/*
 * Ping message carrying the caller's integer unchanged in the ping field.
 */
using FenleRix.IPC.Message;

namespace FenleRix.Util.UiToMgrMessages
{
    public class SendPing : MessageBase
    {
        public int ping;

        public SendPing(int ping)
        {
            this.id = (uint) PipeMessages.LDEVICEMGR_PING;
            this.ping = ping;
        }
    }
}
