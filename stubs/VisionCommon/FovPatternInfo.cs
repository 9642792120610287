// Stand-in for the vision framework's pattern info of a FOV pattern (VisionCommon).
namespace VisionCommon
{
    public class FovPatternInfo : PatternInfo
    {
    }
}
