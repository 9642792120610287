namespace VisionCommon
{
    public class DoublePoint
    {
    }
}
