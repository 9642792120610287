// Stand-in for the vision framework's camera display contract (VisionCommon): image, zoom and the graphics drawn over it, in framework types.
using System.Collections.Generic;
using Aurora.Api.DataType;

namespace VisionCommon
{
    /// <summary>
    /// MilUI's CameraDisplay implements it; agents and sequences draw through it.
    /// </summary>
    public interface ICameraDisplay
    {
        int SetImage(object image);
        object GetImageObject();
        int FitImage(ImageSize imageSize);
        FovInfo GetDisplayFovInfo();
        eDisplayType GetDisplayType();

        int AddCross(Cross cross, eColor color);
        int AddLine(eColor color, ImagePoint p1, ImagePoint p2);
        void AddRoi(ROI roi, eColor color, bool isRotatable = false);
        int AddTextList(eColor color, ImagePoint p, List<string> msgs);
        int AddColorTextList(ImagePoint p, List<ColorText> colorTextList);

        int AddTrainRoi(ROI trainRoi, bool isRotatable = false);
        ROI GetTrainRoi();
        bool HasTrainRoi();
        int AddFindRoi(ROI findRoi, bool isRotatable = false, eColor color = eColor.FindRoi);
        ROI GetFindRoi();
        bool HasFindRoi();

        int SetPatternTracking(Cross newCross);
        int DrawPatternTrackings(List<Cross> newCrosses);

        int ClearAllGraphics();
        int ClearMeasureGraphics(eGraphicToClear graphicToClear = eGraphicToClear.All);
        int ClearTrainGraphics(eGraphicToClear graphicToClear = eGraphicToClear.All);
        int ClearFindGraphics(eGraphicToClear graphicToClear = eGraphicToClear.All);
    }
}
