/*
 * Message carrying only an id, for requests that need no payload.
 */
using FenleRix.IPC.Message;

namespace FenleRix.Util.UiToMgrMessages
{
  public class GenericMessage : MessageBase
  {
    public GenericMessage(PipeMessages msg)
    {
      this.id = (uint) msg;
    }
  }
}
