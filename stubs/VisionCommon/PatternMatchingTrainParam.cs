namespace MilPattern
{
    public class PatternMatchingTrainParam
    {
    }
}
