namespace MilDeviceUI
{
    public class MilDeviceUIAnchor
    {
    }
}
