using FenleRix.IPC.Message;

namespace FenleRix.Util.UiToMgrMessages
{
  public class SendUiClosing : MessageBase
  {
    public int process_id;

    /// <summary>
    /// Uses id 9, the same id as SendUiHwnd, but with no hwnd field.
    /// </summary>
    public SendUiClosing(int pid)
    {
      id = 9;
      process_id = pid;
    }
  }
}
