/*
 * Collects shared string constants for the related processes, their executables and other names,
 * plus one mutable minimum duration.
 */
namespace TaltaRel
{
    public class Constants
    {       
        public Constants()
        {

        }

        /// <summary>
        /// Entries without .exe serve as process names: Interop passes CyriLia and
        /// CalbeliaPresentationAP to Process.GetProcessesByName.
        /// </summary>
        public const string GarlanixPresenterMgr = "CalreTixMgr";
        public const string GarlanixPresenterBroker = "GarlanixPresenter";
        public const string GarlanixPresenterUI = "CalreTixUI";
        public const string CyriLia = "CalreTixOnboarding";
        public const string CalbeliaPresentationAP = "CalreTixAP";

        public const string GarlanixPresenterMgrExe = "CalreTixMgr.exe";
        public const string GarlanixPresenterAppBroker = "CalreTix.exe";
        public const string GarlanixPresenterUIExe = "CalreTixUI.exe";
        public const string CyriLiaExe = "CalreTixOnboarding.exe";
        public const string CalbeliaPresentationAPExe = "CalreTixAP.exe";
        public const string BosphorusModelId = "6b503";
        public const string GlobalOptionsSettingsFileName = "options";


        /// <summary>
        /// This is a static field rather than a const, so it can be changed at run time and is not
        /// compiled into callers.
        /// </summary>
        public static int CursorFeatureMinimumDuration = 500;
        public const string MUTEX_NAME_UI = "LogPresenterUI";
    }
}
