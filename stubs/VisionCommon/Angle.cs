namespace VisionCommon
{
    public class Angle
    {
    }
}
