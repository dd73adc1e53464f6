/*
 * Software update check message. The one-argument constructor leaves software_id_param 0; the
 * other chains to it, so id and software_id are set either way.
 */
using FenleRix.IPC.Message;

namespace FenleRix.Util.UiToMgrMessages
{
  public class SendSoftwareUpdateCheck : MessageBase
  {
    public uint software_id;
    public uint software_id_param;

    public SendSoftwareUpdateCheck(SoftwareUpdateId swId)
    {
      this.id = (uint) PipeMessages.LDEVICEMGR_CHECK_SOFTWARE_UPDATE;
      this.software_id = (uint) swId;
    }

    public SendSoftwareUpdateCheck(SoftwareUpdateId swId, uint param)
      : this(swId)
    {
      this.software_id_param = param;
    }
  }
}
