// Stand-in for the vision framework's camera device config (VisionCommon): size, source image file, board and mounting; kept in CamConfig.xml.
using System;
using System.Xml.Linq;
using VisionCalibrator;

namespace VisionCommon
{
    public class CamConfig
    {
        /// <summary>Device key, the camera id's name (e.g. "CAM1").</summary>
        public string Name { get; set; }
        public int Width { get; set; } = 1024;
        public int Height { get; set; } = 768;

        /// <summary>
        /// The image file a grab reads; relative paths are under the recipe folder. Empty: a grey ramp.
        /// </summary>
        public string ImageFile { get; set; } = "";

        public CamConnConfig CamConnConfig { get; set; } = new CamConnConfig();
        public CamSetupDirection SetupDirection { get; set; } = new CamSetupDirection();

        public XElement ToXml()
        {
            return new XElement("CamConfig",
                new XAttribute("Name", Name),
                new XAttribute("Width", Width),
                new XAttribute("Height", Height),
                new XAttribute("ImageFile", ImageFile ?? ""),
                new XAttribute("BoardType", CamConnConfig.BoardType),
                new XAttribute("BoardSlotPos", CamConnConfig.BoardSlotPos),
                new XAttribute("SetupRotationX", SetupDirection.RotationX),
                new XAttribute("SetupFlipY", SetupDirection.FlipY));
        }

        /// <summary>Missing attributes keep their defaults.</summary>
        public static CamConfig FromXml(XElement e)
        {
            var config = new CamConfig { Name = (string)e.Attribute("Name") };
            config.Width = (int?)e.Attribute("Width") ?? config.Width;
            config.Height = (int?)e.Attribute("Height") ?? config.Height;
            config.ImageFile = (string)e.Attribute("ImageFile") ?? "";
            config.CamConnConfig.BoardType = (string)e.Attribute("BoardType") ?? config.CamConnConfig.BoardType;
            config.CamConnConfig.BoardSlotPos = (int?)e.Attribute("BoardSlotPos") ?? 0;
            config.SetupDirection.RotationX = (double?)e.Attribute("SetupRotationX") ?? 0;
            config.SetupDirection.FlipY = (eFlipY)Enum.Parse(typeof(eFlipY), (string)e.Attribute("SetupFlipY") ?? "None");
            return config;
        }
    }
}
