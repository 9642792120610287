// Stand-in for the vision framework's calibrator lookup (VisionCalibrator).
using VisionCommon;

namespace VisionCalibrator
{
    public static class CalibratorManager
    {
        /// <summary>
        /// The FOV's calibrator, or null when no recipe calibrates that FOV.
        /// </summary>
        public static Calibrator GetCalibrator(FovInfo fovInfo)
        {
            return VisionRecipeManager.GetCalFovRecipe(fovInfo) == null ? null : new Calibrator(fovInfo);
        }
    }
}
