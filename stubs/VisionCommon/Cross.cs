namespace VisionCommon
{
    public class Cross
    {
    }
}
