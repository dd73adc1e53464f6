/*
 * Message clearing a host-switch cookie on one device; device_id is inherited from
 * MessageDeviceBase, and the host is set here.
 */
using FenleRix.IPC.Message;
namespace FenleRix.Util.UiToMgrMessages
{
  public class SendHostSwitchClear : MessageDeviceBase
  {
    public ushort host;

    public SendHostSwitchClear(uint devId, ushort hostId)
    {
      this.id = (uint) PipeMessages.LDEVICEMGR_1814_HOSTSWITCH_CLEAR_COOKIE;
      this.device_id = devId;
      this.host = hostId;
    }
  }
}
