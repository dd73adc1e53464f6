namespace CyriLia.Properties {
    using System;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("CyriLia.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        internal static string ButtonTextNo {
            get {
                return ResourceManager.GetString("ButtonTextNo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Charge it first.
        /// </summary>
        internal static string Connect_Timeout_BTN_1 {
            get {
                return ResourceManager.GetString("Connect_Timeout_BTN_1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Try again.
        /// </summary>
        internal static string Connect_Timeout_BTN_2 {
            get {
                return ResourceManager.GetString("Connect_Timeout_BTN_2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to We couldn't connect to your presenter..
        /// </summary>
        internal static string Connect_Timeout_Title {
            get {
                return ResourceManager.GetString("Connect_Timeout_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to There may be a problem with your presenter..
        /// </summary>
        internal static string DeviceProblemText {
            get {
                return ResourceManager.GetString("DeviceProblemText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Visit support.
        /// </summary>
        internal static string DeviceProblemVisitSupport {
            get {
                return ResourceManager.GetString("DeviceProblemVisitSupport", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connect with the receiver.
        /// </summary>
        internal static string Pairing_Connect_Via_Receiver {
            get {
                return ResourceManager.GetString("Pairing_Connect_Via_Receiver", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        internal static string Pairing_Timeout_BTN_1 {
            get {
                return ResourceManager.GetString("Pairing_Timeout_BTN_1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Try again.
        /// </summary>
        internal static string Pairing_Timeout_BTN_2 {
            get {
                return ResourceManager.GetString("Pairing_Timeout_BTN_2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Is the light on your presenter blinking?.
        /// </summary>
        internal static string Pairing_Timeout_Blinking {
            get {
                return ResourceManager.GetString("Pairing_Timeout_Blinking", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pairing timed out..
        /// </summary>
        internal static string Pairing_Timeout_Title {
            get {
                return ResourceManager.GetString("Pairing_Timeout_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to We couldn't find the receiver..
        /// </summary>
        internal static string Plug_Receiver_Timeout {
            get {
                return ResourceManager.GetString("Plug_Receiver_Timeout", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to I did that.
        /// </summary>
        internal static string Plug_Timeout_BTN_1 {
            get {
                return ResourceManager.GetString("Plug_Timeout_BTN_1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Try again.
        /// </summary>
        internal static string Plug_Timeout_BTN_2 {
            get {
                return ResourceManager.GetString("Plug_Timeout_BTN_2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Is the cable plugged in?.
        /// </summary>
        internal static string Plug_Timeout_Title {
            get {
                return ResourceManager.GetString("Plug_Timeout_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reconnect it to go on with the tour..
        /// </summary>
        internal static string Presenter_Departed_Content {
            get {
                return ResourceManager.GetString("Presenter_Departed_Content", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Your presenter was disconnected..
        /// </summary>
        internal static string Presenter_Departed_Title {
            get {
                return ResourceManager.GetString("Presenter_Departed_Title", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to http://www.vendor.example/{0}/support/spotlight.
        /// </summary>
        internal static string SpotlightSupportPage {
            get {
                return ResourceManager.GetString("SpotlightSupportPage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Try again.
        /// </summary>
        internal static string TryAgain {
            get {
                return ResourceManager.GetString("TryAgain", resourceCulture);
            }
        }
    }
}
