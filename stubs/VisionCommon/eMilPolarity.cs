// Stand-in for MIL's edge polarity setting (MilCommon).
namespace MilCommon
{
    public enum eMilPolarity
    {
        SAME,
        REVERSE,
        ANY,
    }
}
