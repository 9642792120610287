namespace VisionCommon.Helpers
{
    public class HelpersAnchor
    {
    }
}
