/*
 * Message asking to close the lock on a receiver, named by its parent receiver id string.
 */
using FenleRix.IPC.Message;

namespace FenleRix.Util.UiToMgrMessages
{
  public class SendReceiverCloseLock : MessageBase
  {
    public string parent_receiver_id;

    public SendReceiverCloseLock(string parentReceiverId)
    {
      this.id = (uint) PipeMessages.LDEVICEMGR_RECEIVER_CLOSE_LOCK;
      this.parent_receiver_id = parentReceiverId;
    }
  }
}
