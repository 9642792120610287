// Stand-in for the vision framework's MIL camera display contract (VisionCommon): the MIL ids behind a camera display and drawing in MIL colours.
using System.Collections.Generic;
using Matrox.MatroxImagingLibrary;

namespace VisionCommon
{
    public interface IMilCameraDisplay : ICameraDisplay
    {
        MIL_ID GetImage();
        MIL_ID GetMilDisplayId();
        MIL_ID GetGraphicContextId();
        MIL_ID GetGraphicListId();

        int AddPatternEdge(MIL_ID resultContextId, ROI roi);
        int AddCross(Cross cross, MIL_INT color);
        int AddCrosses(List<Cross> crosses, MIL_INT color);
        int AddLines(MIL_INT color, List<Line<ImagePoint>> lines);
        int AddPatternResultFindRoi(MIL_INT color, ROI findRoi);
        int AddPatternResultDots(MIL_INT color, List<ImagePoint> dots);
    }
}
