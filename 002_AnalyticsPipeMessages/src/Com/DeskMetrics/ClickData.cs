/*
 * Holds two settable strings, a click identifier and a tracking link key; neither is validated, so
 * either may be null.
 */
namespace Com.DeskMetrics
{
    public class ClickData
    {
        public string ClickId { get; set; }
        public string TrackingLinkKey { get; set; }
    }
}
