// Stand-in for MIL's accuracy setting (MilCommon).
namespace MilCommon
{
    public enum eMilAccuracy
    {
        LOW,
        MEDIUM,
        HIGH,
    }
}
