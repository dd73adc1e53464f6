/*
 * Primary enumeration status message. The status enum is stored as its uint value, the flag as 1
 * or 0, plus the caller's sequence counter.
 */
using FenleRix.IPC.Message;

namespace FenleRix.Util.UiToMgrMessages
{
  public class SendPrimaryEnumStatus : MessageBase
  {
    public uint status;
    public uint enumerating;
    public uint counter;

    public SendPrimaryEnumStatus(PrimaryEnumerationStatus stat, bool isEnum, uint counter)
    {
      this.id = (uint) PipeMessages.LDEVICEMGR_PRIMARY_ENUMERATION_STATUS;
      this.status = (uint) stat;
      this.enumerating = isEnum ? 1U : 0U;
      this.counter = counter;
    }
  }
}
