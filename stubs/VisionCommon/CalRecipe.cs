// Stand-in for the vision framework's calibration of one sub-system (VisionCommon): its static (stage) coordinate system.
using VisionCalibrator;

namespace VisionCommon
{
    public class CalRecipe
    {
        public CoordSystem CoordSystem { get; set; } = new CoordSystem();
    }
}
