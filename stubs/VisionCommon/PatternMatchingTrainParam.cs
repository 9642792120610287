// Stand-in for MIL's pattern matching train parameters (MilPattern).
namespace MilPattern
{
    public class PatternMatchingTrainParam : ImageTrainParam
    {
    }
}
