/*
 * Message asking to open the lock on a receiver, named by its parent receiver id string.
 */
using FenleRix.IPC.Message;

namespace FenleRix.Util.UiToMgrMessages
{
  public class SendReceiverOpenLock : MessageBase
  {
    public string parent_receiver_id;

    public SendReceiverOpenLock(string parentReceiverId)
    {
      this.id = (uint) PipeMessages.LDEVICEMGR_RECEIVER_OPEN_LOCK;
      this.parent_receiver_id = parentReceiverId;
    }
  }
}
