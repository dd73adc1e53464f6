/*
 * Settings for one highlight: name, size, active flag and cursor visibility.
 */
namespace DorsaVel
{
    public interface IHighlightOption
    {
        string HighlightName { get; set; }
        double Size { get; set; }
        bool IsActive { get; set; }
        bool ShowCursor { get; set; }
    }
}
