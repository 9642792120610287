// Stand-in for the vision framework's pattern info of a camera pattern (VisionCommon).
namespace VisionCommon
{
    public class CamPatternInfo : PatternInfo
    {
    }
}
