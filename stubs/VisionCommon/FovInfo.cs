namespace VisionCommon
{
    public class FovInfo
    {
    }
}
