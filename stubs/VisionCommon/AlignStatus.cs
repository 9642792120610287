// Stand-in for the vision framework's alignment result status (VisionCommon).
namespace VisionCommon
{
    public enum AlignStatus
    {
        Normal,
        NgUnknown,
        NgOk,
        NgSpec,
    }
}
