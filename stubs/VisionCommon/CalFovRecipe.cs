// Stand-in for the vision framework's calibration of one FOV (VisionCommon): pixel size and the residual rotation of the image X axis.
namespace VisionCommon
{
    public class CalFovRecipe
    {
        /// <summary>Size of one pixel in calibrated units, per axis.</summary>
        public StaticPoint PixelSize { get; set; } = new StaticPoint(1, 1);

        public Angle ErrRotationX { get; set; } = Angle.CreateWithDegree(0);
    }
}
