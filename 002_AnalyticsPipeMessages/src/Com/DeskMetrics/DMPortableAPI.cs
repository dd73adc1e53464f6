using System.Security.Cryptography;
using System.Resources;

namespace Com.DeskMetrics
{
    /// <summary>
    /// The type of session being tracked
    /// </summary>
    public enum DMASessionType : int
    {
        /// <summary>
        /// An Installer session
        /// </summary>
        Installer,
        /// <summary>
        /// An Uninstaller session
        /// </summary>
        Uninstaller,
        /// <summary>
        /// An Application session
        /// </summary>
        Application
    };

    /// <summary>
    /// The exit state of the tracked session
    /// </summary>
    public enum DMAExitState : int
    {
        /// <summary>
        /// Everything went fine
        /// </summary>
        Succeeded = 0,

        /// <summary>
        /// Something isn't good with this installation
        /// </summary>
        Failed,

        /// <summary>
        /// The session ended up in Cancel state
        /// </summary>
        Cancelled,
    }

    /// <summary>
    /// Extra options available on the API - not required, can be omitted
    /// </summary>
    public enum DMAOption
    {
        /// <summary>
        /// This option enabled crash-reporting in the application 
        /// </summary>
        CrashReportingEnabled
    }

    /// <summary>
    /// The error management mode for the API
    /// </summary>
    public enum DMAErrorMode
    {
        /// <summary>
        /// Fail silently, do not throw exceptions ever and do not create any error logs
        /// </summary>
        FailSilent = 0,

        /// <summary>
        /// Throw exceptions when you make wrong requests, and fail silently when collected data is invalid.  This is
        /// a good option when testing your application with the API initially.  This mode does not log errors.
        /// </summary>
        RaiseException
    }
}
