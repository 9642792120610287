// Stand-in for the vision framework's ROI helpers (VisionCommon).
using Aurora.Api.DataType;

namespace VisionCommon
{
    public static class RoiUtil
    {
        /// <summary>The find ROI used when none is set: the whole image, unrotated.</summary>
        public static ROI GetDefaultFindRoi(ImageSize imageSize)
        {
            return new ROI(0, 0, imageSize.Width, imageSize.Height);
        }
    }
}
