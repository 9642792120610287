// Stand-in for the vision framework's image folder lookup (VisionCommon).
using System.IO;

namespace VisionCommon
{
    public static class ImagePathManager
    {
        /// <summary>The "Images" folder under the root folder.</summary>
        public static string GetRootDirPath()
        {
            return Path.Combine(VisionSettingManager.VisionSetting.RootDirPath, "Images");
        }
    }
}
