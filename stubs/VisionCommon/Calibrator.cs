// Stand-in for the vision framework's calibrator of one FOV (VisionCalibrator): converts between image pixels and calibrated (stage) units.
using Aurora.Api.DataType;
using VisionCommon;

namespace VisionCalibrator
{
    /// <summary>
    /// Calibrated space has its origin at the image centre: a pixel offset is scaled by the pixel
    /// size, then turned back by the error rotation of the image X axis. The FOV's calibration
    /// recipe is read at each call, so recipe edits apply at once.
    /// </summary>
    public class Calibrator
    {
        private readonly FovInfo _fovInfo;

        public Calibrator(FovInfo fovInfo)
        {
            _fovInfo = fovInfo;
        }

        public StaticPoint TransformToCalibratedSpace(ImagePoint imagePoint, ImageSize imageSize)
        {
            var recipe = VisionRecipeManager.GetCalFovRecipe(_fovInfo);
            var scaled = new StaticPoint((imagePoint.X - imageSize.Width * 0.5) * recipe.PixelSize.X,
                (imagePoint.Y - imageSize.Height * 0.5) * recipe.PixelSize.Y);
            return MathUtil.Rotate(scaled, -recipe.ErrRotationX);
        }

        public ImagePoint TransformToImagePoint(StaticPoint staticPoint, ImageSize imageSize)
        {
            var recipe = VisionRecipeManager.GetCalFovRecipe(_fovInfo);
            var scaled = MathUtil.Rotate(staticPoint, recipe.ErrRotationX);
            return new ImagePoint(scaled.X / recipe.PixelSize.X + imageSize.Width * 0.5,
                scaled.Y / recipe.PixelSize.Y + imageSize.Height * 0.5);
        }
    }
}
