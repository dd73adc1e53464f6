/*
 * Message carrying an encoded DFU event and parameter; PostToMgr fills both from RawValue
 * encodings.
 */
using FenleRix.IPC.Message;
namespace FenleRix.Util.UiToMgrMessages
{
  public class SendDFUState : MessageBase
  {
    public ushort event_id;
    public uint param;

    public SendDFUState(ushort eventId, uint prm)
    {
      this.id = (uint) PipeMessages.LDEVICEMGR_SET_DFU_STATE;
      this.event_id = eventId;
      this.param = prm;
    }
  }
}
