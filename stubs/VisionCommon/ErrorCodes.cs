// Stand-in for the framework's function result codes (VisionCommon), compared with int results.
namespace VisionCommon
{
    public static class ErrorCodes
    {
        public const int FUNC_OK = 0;
        public const int FUNC_FAIL = -1;
    }
}
