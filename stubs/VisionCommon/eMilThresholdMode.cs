// Stand-in for MIL's code threshold mode (MilCommon).
namespace MilCommon
{
    public enum eMilThresholdMode
    {
        AUTO,
        ADAPTIVE,
    }
}
