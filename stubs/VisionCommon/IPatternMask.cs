// Stand-in for the framework's model mask interface (MilPattern): model and mask images of a trained pattern.
using Matrox.MatroxImagingLibrary;
using VisionCommon;

namespace MilPattern
{
    public interface IPatternMask
    {
        /// <summary>A new buffer with the model's grey pixels; the caller frees it.</summary>
        MIL_ID GetGrayModelImage();
        /// <summary>A new buffer with the mask (non-zero = masked); the caller frees it.</summary>
        MIL_ID GetMaskImage();
        int SetMaskImage(MIL_ID maskImage);
        int SetTrainOrigin(Cross trainOriginInModel);
    }
}
