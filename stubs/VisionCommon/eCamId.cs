// Stand-in for the vision framework's camera ids (VisionCommon); a camera's id string is its device key.
namespace VisionCommon
{
    public enum eCamId
    {
        NONE,
        CAM1,
        CAM2,
        CAM3,
        CAM4,
    }
}
