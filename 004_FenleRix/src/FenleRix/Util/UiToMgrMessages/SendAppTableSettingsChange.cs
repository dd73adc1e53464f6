/*
 * Reports an app-table settings change for a profile. The one-argument constructor leaves
 * device_id 0; the other chains to it and then sets the device.
 */
using FenleRix.IPC.Message;

namespace FenleRix.Util.UiToMgrMessages
{
  public class SendAppTableSettingsChange : MessageBase
  {
    public string profile_id;
    public uint device_id;

    public SendAppTableSettingsChange(string profId)
    {
      this.id = (uint) PipeMessages.LDEVICEMGR_APPTABLE_SETTINGS_UPDATED;
      this.profile_id = profId;
    }

    public SendAppTableSettingsChange(string profId, uint devId)
      : this(profId)
    {
      this.device_id = devId;
    }
  }
}
