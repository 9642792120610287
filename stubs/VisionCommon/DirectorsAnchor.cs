namespace VisionCommon.Directors
{
    public class DirectorsAnchor
    {
    }
}
