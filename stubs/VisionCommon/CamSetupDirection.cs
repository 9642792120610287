// Stand-in for the vision framework's mounting direction of a camera (VisionCommon): rotation of its image X axis and flip of its Y axis.
using VisionCalibrator;

namespace VisionCommon
{
    public class CamSetupDirection
    {
        public double RotationX { get; set; }
        public eFlipY FlipY { get; set; } = eFlipY.None;

        /// <summary>The image's coordinate system as the camera is mounted.</summary>
        public CoordSystem ToCoordSystem()
        {
            return new CoordSystem(Angle.CreateWithDegree(RotationX), FlipY);
        }
    }
}
