// Stand-in for the vision framework's display call result codes (VisionCommon).
namespace VisionCommon
{
    public enum RetCode
    {
        OK = 0,
        Not_Null = 1,
    }
}
