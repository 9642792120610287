// Stand-in for the framework's return codes (VisionCommon); pattern agent calls return 0 on success.
namespace VisionCommon
{
    public enum eRetCode
    {
        R_OK = 0,
    }
}
