// Stand-in for the vision framework's named graphic colours (VisionCommon); MilCommon.ColorConverter turns them into MIL colours.
namespace VisionCommon
{
    public enum eColor
    {
        Red,
        Green,
        Blue,
        Yellow,
        Orange,
        DodgerBlue,
        Tomato,
        DARK_YELLOW,
        /// <summary>Colour of a find ROI.</summary>
        FindRoi,
        /// <summary>Colour of a pattern's own ROI.</summary>
        ROI,
        /// <summary>Colour of newly tracked crosses.</summary>
        New,
        GREEN = Green,
    }
}
