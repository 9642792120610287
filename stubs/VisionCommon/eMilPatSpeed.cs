// Stand-in for MIL's pattern matching speed (MilCommon).
namespace MilCommon
{
    public enum eMilPatSpeed
    {
        LOW,
        MEDIUM,
        HIGH,
        VERY_HIGH,
    }
}
