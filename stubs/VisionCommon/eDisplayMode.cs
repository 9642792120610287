// Stand-in for the vision framework's measuring modes of a camera display (VisionCommon).
namespace VisionCommon
{
    /// <summary>
    /// The MODE_ names the view's menus use are the same modes as the display's own names.
    /// </summary>
    public enum eDisplayMode
    {
        None,
        PixelMeasure,
        PositionMeasure,
        CircleMeasure,
        MovePointMeasure,
        MODE_DistanceAngle = PixelMeasure,
        MODE_Position = PositionMeasure,
        MODE_Circle = CircleMeasure,
        MODE_MovePosition = MovePointMeasure,
    }
}
