// Stand-in for the vision framework's find status (VisionCommon); the not-found names are one value.
namespace VisionCommon
{
    public enum eFoundStatus
    {
        NotFound,
        OK,
        NOT_FOUND = NotFound,
        Missed = NotFound,
        ePATTERN_NOT_FOUND = NotFound,
    }
}
