namespace VisionCommon.Input
{
    public class InputAnchor
    {
    }
}
