// Stand-in for MIL's detail level setting (MilCommon).
namespace MilCommon
{
    public enum eMilDetailLevel
    {
        MEDIUM,
        HIGH,
        VERY_HIGH,
    }
}
