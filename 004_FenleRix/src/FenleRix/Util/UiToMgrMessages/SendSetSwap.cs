/*
 * Message setting the global button swap state, carried as the enum in button_swap_state.
 */
using FenleRix.IPC.Message;

namespace FenleRix.Util.UiToMgrMessages
{
  public class SendSetSwap : MessageBase
  {
    public GlobalButtonSwapState button_swap_state;

    public SendSetSwap(GlobalButtonSwapState state)
    {
      this.id = (uint) PipeMessages.LDEVICEMGR_SET_GLOBAL_BUTTON_SWAP_STATE;
      this.button_swap_state = state;
    }
  }
}
