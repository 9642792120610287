namespace VisionCommon.Pattern.LightParam
{
    public class LightParamAnchor
    {
    }
}
