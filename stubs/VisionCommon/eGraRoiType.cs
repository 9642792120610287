// Stand-in for the vision framework's kind of ROI graphic on the display (VisionCommon).
namespace VisionCommon
{
    public enum eGraRoiType
    {
        TrainRoi,
        FindRoi,
    }
}
