namespace VisionSequence.Pattern
{
    public class SequencePatternAnchor
    {
    }
}
