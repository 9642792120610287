// Stand-in for the vision framework's camera view contract (VisionCommon): what CameraViewManager calls on a registered view.
namespace VisionCommon
{
    public interface ICameraView
    {
        void SetDisplayName(string displayName);
    }
}
