// Stand-in for the vision framework's listener of ROI edits on a camera display (VisionCommon).
namespace VisionCommon
{
    public interface IGraEventSubscriber
    {
        /// <summary>The ROI of graRoiType was rotated on the display; param is its new angle in degrees (double).</summary>
        void UpdateAngleOfRoi(eGraRoiType graRoiType, object param);
    }
}
