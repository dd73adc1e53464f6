/*
 * Message with an id and a device id, used for per-device queries and notifications.
 */
using FenleRix.IPC.Message;

namespace FenleRix.Util.UiToMgrMessages
{
  public class GenericDeviceMessage : MessageBase
  {
    public uint device_id;

    public GenericDeviceMessage(PipeMessages msg, uint devId)
    {
      this.id = (uint) msg;
      this.device_id = devId;
    }
  }
}
