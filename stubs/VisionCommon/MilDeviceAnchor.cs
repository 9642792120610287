namespace MilDevice
{
    public class MilDeviceAnchor
    {
    }
}
