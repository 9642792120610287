// Stand-in for the vision framework's choice of graphics to clear (VisionCommon); the display clears its whole layer for each.
namespace VisionCommon
{
    public enum eGraphicToClear
    {
        All,
        Measure,
        Context,
        GraphicList,
        ResultOnly,
        ShapeOnly,
        ALL = All,
    }
}
