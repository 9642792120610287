namespace VisionCommon
{
    public class SubSysInfo
    {
    }
}
