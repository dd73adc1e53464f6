/*
 * Reports a settings change for one device feature, with an optional profile id that may be null.
 * Feature id and hint are stored as uint.
 */
using FenleRix.IPC.Message;
namespace FenleRix.Util.UiToMgrMessages
{
  public class SendFeatureSettingsChange : MessageBase
  {
    public uint device_id;
    public uint feature_id;
    public uint feature_hint;

    public string profile_id;

    public SendFeatureSettingsChange(uint devId, uint fid, uint fhint, string profId)
    {
      this.id = (uint) PipeMessages.LDEVICEMGR_CORE_SETTINGS_UPDATED;
      this.device_id = devId;
      this.feature_id = fid;
      this.feature_hint = fhint;
      this.profile_id = profId;
    }
  }
}
