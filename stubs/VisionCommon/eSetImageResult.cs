// Stand-in for the vision framework's result of setting an image into a display (VisionCommon).
namespace VisionCommon
{
    public enum eSetImageResult
    {
        SUCCESS = 0,
    }
}
