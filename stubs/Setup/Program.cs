// Stand-in for the suite's real installer, Setup.exe in the setup folder, which can't be had. It
// does what the installer splash relies on and nothing else:
//   Setup.exe /check=yes  exits 1 when a version is installed (HKLM SOFTWARE\Calbelia\CalreTix,
//                         value "version"), else 0; 20 more when this package is Calvara-branded
//                         (appSettings "Brand" in Setup.exe.config).
//   Setup.exe             "installs": writes its own version there, then sets the install-done
//                         event the splash waits for.
using System;
using System.Configuration;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;

namespace Setup
{
    public static class Program
    {
        private const string InstallKey = @"SOFTWARE\Calbelia\CalreTix";
        private const string InstallDoneEvent = @"Global\LPresenterInstallDoneGlobal-{8644BAC0-C5C3-4a6f-B1E3-C30D7DC8ABD1}";

        public static int Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "/check=yes")
            {
                int brand = ConfigurationManager.AppSettings["Brand"] == "Calvara" ? 20 : 0;
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(InstallKey))
                    return brand + (key?.GetValue("version") != null ? 1 : 0);
            }

            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(InstallKey))
                key.SetValue("version", Assembly.GetExecutingAssembly().GetName().Version.ToString(3));
            using (var installDone = new EventWaitHandle(false, EventResetMode.ManualReset, InstallDoneEvent))
                installDone.Set();
            return 0;
        }
    }
}
