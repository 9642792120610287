namespace VisionCommonUI.Setting.PatternSetting.Interface
{
    public class InterfaceAnchor
    {
    }
}
