// Stand-in for the vision framework's slot of a FOV's camera view on the screen (VisionCommon).
namespace VisionCommon
{
    public enum eFovUiPos
    {
        NONE,
        POS1,
        POS2,
        POS3,
        POS4,
    }
}
