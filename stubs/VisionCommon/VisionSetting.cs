// Stand-in for the vision framework's global settings (VisionCommon): the root folder of recipes and images, and the image save format.
using System;

namespace VisionCommon
{
    public class VisionSetting
    {
        /// <summary>
        /// Taken from the environment variable VISION_ROOT_DIR. Empty: recipes and camera configs
        /// live in memory only.
        /// </summary>
        public string RootDirPath { get; set; } = Environment.GetEnvironmentVariable("VISION_ROOT_DIR") ?? "";

        public eImageFormat ImageFormat { get; set; } = eImageFormat.BMP;
    }
}
