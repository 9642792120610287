/*
 * Values are distinct bits, and each diagonal is the sum of two, so LeftUp is 2 + 4 = 6.
 */
namespace MilUI
{
    public enum eArrowDirection
    {
        Center = 0x0001,
        Left = 0x0002,
        Up = 0x0004,
        Right = 0x0008,
        Down = 0x0010,
        LeftUp = 0x0002 + 0x0004,
        RightUp = 0x0008 + 0x0004,
        RightDown = 0x0008 + 0x0010,
        LeftDown = 0x0002 + 0x0010,
    }
}
