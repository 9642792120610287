// Stand-in for the vision framework's camera display contract (VisionCommon): the image and the graphics drawn over it, in framework types.
using System.Collections.Generic;

namespace VisionCommon
{
    /// <summary>
    /// MilUI's CameraDisplay implements it; camera agents, pattern agents and sequences use it.
    /// </summary>
    public interface ICameraDisplay
    {
        /// <summary>Copies the image (a MIL_ID) into the display's own buffer.</summary>
        int SetImage(object image);

        int AddCross(Cross cross, eColor color);
        void AddRoi(ROI roi, eColor color, bool isRotatable = false);
        int AddTextList(eColor color, ImagePoint p, List<string> msgs);
        int ClearMeasureGraphics(eGraphicToClear graphicToClear = eGraphicToClear.All);
    }
}
