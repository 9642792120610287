// Stand-in for the vision framework's payload of SHOW_FOV_CAMERA_VIEW_WINDOW: which FOV's view to open, on which screen (VisionCommon).
namespace VisionCommon
{
    public class FovCameraViewWindowParam
    {
        public FovInfo fovInfo;
        public eDisplayType displayType;
    }
}
