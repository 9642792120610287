// Stand-in for the vision framework's MIL camera display contract (VisionCommon): the MIL ids behind a camera display.
using Matrox.MatroxImagingLibrary;

namespace VisionCommon
{
    public interface IMilCameraDisplay : ICameraDisplay
    {
        MIL_ID GetImage();
        MIL_ID GetGraphicListId();
    }
}
