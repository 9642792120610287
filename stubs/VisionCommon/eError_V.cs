// Stand-in for the framework's vision error values (VisionCommon), compared with int results.
namespace VisionCommon
{
    public static class eError_V
    {
        public const int eNO_ERROR = 0;
    }
}
