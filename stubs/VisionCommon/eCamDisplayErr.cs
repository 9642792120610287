// Stand-in for the vision framework's camera display result codes (VisionCommon).
namespace VisionCommon
{
    public enum eCamDisplayErr
    {
        OK = 0,
        FAIL = -1,
    }
}
