using System.Globalization;
using System.Threading;

namespace FenleRix.Util
{
    /// <summary>
    /// Sets the culture of the calling thread and of every thread started after it.
    /// </summary>
    public sealed class CultureHelper
    {
        public static CultureHelper Instance { get; } = new CultureHelper();

        public void SetCulture(string name)
        {
            var culture = new CultureInfo(name);
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }
    }
}
