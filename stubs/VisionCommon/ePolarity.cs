// Stand-in for the framework's edge polarity (MilPattern).
namespace MilPattern
{
    public enum ePolarity
    {
        Positive,
        Negative,
        Any,
    }
}
