/*
 * Message pairing a window handle with a process id. The handle is stored as 32 bits, so
 * IntPtr.Zero becomes 0.
 */
using FenleRix.IPC.Message;
using System;

namespace FenleRix.Util.UiToMgrMessages
{
  public class SendUiHwnd : MessageBase
  {
    public uint hwnd;
    public int process_id;

    public SendUiHwnd(IntPtr uiHwnd, int pid)
    {
      this.id = (uint) PipeMessages.LDEVICEMGR_UI_HWND_SET;
      this.hwnd = (uint) (int) uiHwnd;
      this.process_id = pid;
    }
  }
}
