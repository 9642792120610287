namespace VisionCommon
{
    public class ColorText
    {
    }
}
