/*
 * Numeric control ids: LeftClick is 80, and the cursor, arrow, highlight and focus controls are
 * 216 to 220.
 */
namespace TaltaRel
{
    public enum ControlId : int
    {
        LeftClick = 80,
        Cursor = 216,
        RightArrow = 217,
        CustomHightlight = 218,
        LeftArrow = 219,
        FocusScreen = 220,
    }
}
