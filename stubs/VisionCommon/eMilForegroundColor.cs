// Stand-in for MIL's binarization foreground (MilCommon).
namespace MilCommon
{
    public enum eMilForegroundColor
    {
        Black,
        White,
    }
}
