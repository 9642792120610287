// Stand-in for MIL's edge threshold mode (MilCommon).
namespace MilCommon
{
    public enum eMilEdgeThresholdMode
    {
        LOW,
        MEDIUM,
        HIGH,
        VERY_HIGH,
    }
}
