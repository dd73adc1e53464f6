/*
 * Software update check for one device: the device id goes in software_id_param, next to the
 * update kind in software_id.
 */
using FenleRix.IPC.Message;

namespace FenleRix.Util.UiToMgrMessages
{
  public class SendDeviceSoftwareUpdateCheck : MessageBase
  {
    public uint software_id;
    public uint software_id_param;

    public SendDeviceSoftwareUpdateCheck(SoftwareUpdateId swId, uint devId)
    {
      this.id = (uint) PipeMessages.LDEVICEMGR_CHECK_SOFTWARE_UPDATE;
      this.software_id = (uint) swId;
      this.software_id_param = devId;
    }
  }
}
