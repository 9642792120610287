namespace VisionCommon
{
    public class StaticPoint
    {
    }
}
