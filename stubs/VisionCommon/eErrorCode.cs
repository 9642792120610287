// Stand-in for the framework's error codes (VisionCommon); pattern agent calls return 0 on success.
namespace VisionCommon
{
    public enum eErrorCode
    {
        OK = 0,
    }
}
