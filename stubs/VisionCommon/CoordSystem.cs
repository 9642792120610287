// Stand-in for the calibration framework's coordinate system: rotation of the X axis and sign of the Y axis (VisionCalibrator).
using VisionCommon;

namespace VisionCalibrator
{
    public class CoordSystem
    {
        public Angle RotationX { get; set; }
        public eFlipY FlipY { get; set; } = eFlipY.None;

        public CoordSystem()
            : this(Angle.CreateWithDegree(0), eFlipY.None)
        {
        }

        public CoordSystem(Angle rotationX, eFlipY flipY)
        {
            RotationX = rotationX;
            FlipY = flipY;
        }

        /// <summary>
        /// The system that takes source to target: rotation difference (negated under a flipped
        /// source) and the product of the Y signs.
        /// </summary>
        public static CoordSystem operator -(CoordSystem target, CoordSystem source)
        {
            return new CoordSystem(Angle.CreateWithDegree((target.RotationX.Degree - source.RotationX.Degree) * (int)source.FlipY),
                (eFlipY)((int)target.FlipY * (int)source.FlipY));
        }
    }
}
