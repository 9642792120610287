// Stand-in for the calibration framework's Y-axis sign of a coordinate system (VisionCalibrator).
namespace VisionCalibrator
{
    /// <summary>
    /// The sign of the Y axis: the values multiply, so two flips cancel.
    /// </summary>
    public enum eFlipY
    {
        Flip = -1,
        None = 1,
    }
}
