// Stand-in for the vision framework's motion director of one sub-system (VisionDirector): maps offsets to its axes and keeps the target it is sent.
using Aurora.Api.Devices;
using VisionCalibrator;
using VisionCommon;

namespace VisionDirector
{
    public class MotionDirector
    {
        private readonly SubSysInfo _subSysInfo;

        public MotionDirector(SubSysInfo subSysInfo)
        {
            _subSysInfo = subSysInfo;
        }

        /// <summary>
        /// Where the axes were last sent; starts at the origin.
        /// </summary>
        public Position Target { get; private set; } = new Position();

        /// <summary>
        /// Maps a calibrated-space offset to the axes: Y turns sign when the sub-system's
        /// calibrated coordinate system flips Y.
        /// </summary>
        public DoublePoint ApplyDirection(DoublePoint offset)
        {
            var flipY = VisionRecipeManager.GetCalRecipe(_subSysInfo)?.CoordSystem?.FlipY ?? eFlipY.None;
            return new DoublePoint(offset.X, offset.Y * (int)flipY);
        }

        public void RelMove(Position offset)
        {
            Target = new Position { X = Target.X + offset.X, Y = Target.Y + offset.Y };
        }
    }
}
