// Stand-in for MIL's search speed setting (MilCommon).
namespace MilCommon
{
    public enum eMilSpeed
    {
        VERY_LOW,
        LOW,
        MEDIUM,
        HIGH,
        VERY_HIGH,
    }
}
