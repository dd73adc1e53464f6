/*
 * Parameterless message that signals a presentation has ended; only the id is set.
 */
using FenleRix.IPC.Message;

namespace FenleRix.Util.UiToMgrMessages
{
    public class PresentationOver : MessageBase
    {
        public PresentationOver()
        {
            this.id = (uint) PipeMessages.LDEVICEMGR_PRESENTATION_OVER;
        }
    }
}
