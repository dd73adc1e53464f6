/*
 * Message carrying an onboarding state string as onboarding_state, with no check on its value.
 */
using FenleRix.IPC.Message;

namespace FenleRix.Util.UiToMgrMessages
{
  public class SendOnBoardingState : MessageBase
  {
    public string onboarding_state;

    public SendOnBoardingState(string state)
    {
      this.id = (uint) PipeMessages.LDEVICEMGR_ONBOARDING_STATE;
      this.onboarding_state = state;
    }
  }
}
