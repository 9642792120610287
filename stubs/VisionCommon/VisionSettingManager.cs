// Stand-in for the vision framework's settings holder (VisionCommon).
namespace VisionCommon
{
    public static class VisionSettingManager
    {
        public static VisionSetting VisionSetting { get; } = new VisionSetting();
    }
}
