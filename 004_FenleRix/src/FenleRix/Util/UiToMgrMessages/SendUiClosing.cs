/*
 * Message carrying a process id under the UI-handle message id, with no handle field.
 */
using FenleRix.IPC.Message;

namespace FenleRix.Util.UiToMgrMessages
{
  public class SendUiClosing : MessageBase
  {
    public int process_id;

    public SendUiClosing(int pid)
    {
      id = (uint) PipeMessages.LDEVICEMGR_UI_HWND_SET;
      process_id = pid;
    }
  }
}
