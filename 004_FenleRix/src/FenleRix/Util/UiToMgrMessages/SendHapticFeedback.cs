/*
 * Message asking for haptic feedback, passing the given intensity through unchanged.
 */
using FenleRix.IPC.Message;

namespace FenleRix.Util.UiToMgrMessages
{
    public class SendHapticFeedback : MessageBase
    {
        public uint intensity;

        public SendHapticFeedback(uint intensity)
        {
            this.id = (uint) PipeMessages.LDEVICEMGR_HAPTIC_FEEDBACK;
            this.intensity = intensity;
        }
    }
}
