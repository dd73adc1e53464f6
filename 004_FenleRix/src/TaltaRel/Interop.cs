/*
 * Wraps user32 window calls and uses them, together with process lookups, to shut down the related
 * apps. SendGlobalShutdownEvent runs four steps in order. The onboarding, broker and manager apps
 * each get a posted WM_CLOSE, which returns without waiting for the target to exit, while the
 * analytics processes are killed outright. Each step skips its target when none is found.
 */
using System;
using System.Runtime.InteropServices;

namespace TaltaRel
{
    public static class Interop
    {
        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern bool IsWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Unlike PostMessage, SendMessage blocks until the target window has handled the message.
        /// </summary>
        [DllImport("User32.Dll", EntryPoint = "SendMessage")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Standard Win32 message ids; the close helpers below post WM_CLOSE.
        /// </summary>
        public enum WinMessages : uint
        {
            WM_CLOSE = 0x0010,
            WM_QUIT = 0x0012
        }

        public static IntPtr GetAppBrokerWindowHandle()
        {
            // With a null title, FindWindow matches on window class only and returns IntPtr.Zero
            // when no such window exists; the callers test for that.
            return FindWindow("LOGIPRESENTER_APPBROKER", null);
        }

        public static IntPtr GetManagerWindowHandle()
        {
            return FindWindow("GARLANIX_PRESENTERMGR", null);
        }

        public static void CloseOnboarding()
        {
            // Matches by process name without .exe; only the first match gets the message, sent to
            // its main window handle.
            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName(Constants.CyriLia);
            if (processes.Length > 0)
            {
                FenleRix.Util.Logger.Instance.LogInfo("Onboarding is running, sending close message");
                Interop.PostMessage(processes[0].MainWindowHandle, (uint)Interop.WinMessages.WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            }
        }

        /// <summary>
        /// Force-kills every matching process instead of asking it to close; any exception, such as
        /// the process already exiting, is dropped, and the remaining processes are still killed.
        /// </summary>
        public static void CloseAnalytics()
        {
            try 
            {
                // The outer try covers the GetProcessesByName call itself.
                foreach (System.Diagnostics.Process process in System.Diagnostics.Process.GetProcessesByName(Constants.CalbeliaPresentationAP))
                {
                    try
                    {
                        process.Kill();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public static void CloseAppBroker()
        {
            IntPtr appBroker = GetAppBrokerWindowHandle();
            if (appBroker != IntPtr.Zero)
            {
                FenleRix.Util.Logger.Instance.LogInfo("App broker is running, sending close message");
                Interop.PostMessage(appBroker, (uint)Interop.WinMessages.WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            }
        }

        public static void CloseManager()
        {
            IntPtr manager = GetManagerWindowHandle();
            if (manager != IntPtr.Zero)
            {
                FenleRix.Util.Logger.Instance.LogInfo("Manager is running, sending close message");
                Interop.PostMessage(manager, (uint)Interop.WinMessages.WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            }
        }

        public static void SendGlobalShutdownEvent()
        {
            FenleRix.Util.Logger.Instance.LogInfo("Sending shutdown message to all open apps");
            // Analytics is killed before the broker and manager are asked to close; because the
            // posts do not wait, this method can return while those apps are still running.
            CloseOnboarding(); 
            CloseAnalytics();
            CloseAppBroker();
            CloseManager();           
        }
    }
}
