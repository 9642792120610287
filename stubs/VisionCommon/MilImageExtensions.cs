// Stand-in for the vision framework's MIL image extensions (MilCommon): size and centre of an image buffer.
using Aurora.Api.DataType;
using Matrox.MatroxImagingLibrary;
using VisionCommon;

namespace MilCommon
{
    public static class MilImageExtensions
    {
        public static ImageSize GetImageSize(this MIL_ID imageId)
        {
            return MilEnvironment.GetImageSize(imageId);
        }

        public static ImagePoint GetImageCenter(this MIL_ID imageId)
        {
            return MilEnvironment.GetImageCenter(imageId);
        }
    }
}
