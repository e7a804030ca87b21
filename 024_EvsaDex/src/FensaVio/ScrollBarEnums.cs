/*
 * Scroll bar enumerations. The mouse regions are numbered 0 to 5: outside, the near arrow, the
 * near track, the thumb, the far track and the far arrow. The other two give bookmark alignment
 * and shape.
 */
namespace FensaVio
{
    public enum EnhancedScrollBarMouseLocation
    {
        OutsideScrollBar = 0,
        TopOrLeftArrow = 1,
        TopOrLeftTrack = 2,
        Thumb = 3,
        BottomOrRightTrack = 4,
        BottomOrRightArrow = 5
    }

    public enum ScrollBarBookmarkAlignment
    {
        LeftOrTop = 0,
        RightOrBottom = 1,
        Center = 2
    }

    public enum ScrollbarBookmarkShape
    {
        Rectangle = 0,
        Oval = 1
    }
}
