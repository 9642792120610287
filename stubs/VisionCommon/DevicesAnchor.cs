namespace VisionCommon.Devices
{
    public class DevicesAnchor
    {
    }
}
