/*
 * Reports a presentation start with a monitor name and rectangle edges; the properties serialize
 * under these PascalCase names.
 */
using FenleRix.IPC.Message;

namespace FenleRix.Util.UiToMgrMessages
{
    public class PresentationStarted:MessageBase
    {
        public PresentationStarted()
        {
            this.id = (uint) PipeMessages.LDEVICEMGR_PRESENTATION_STARTED;
        }

        public string Monitor { get; set; }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }
    }
}
