// Stand-in for the vision framework's recipe of one FOV (VisionCommon): name, screen slot, camera, calibration, reference point, patterns, lights.
using System;
using System.Linq;
using System.Xml.Linq;

namespace VisionCommon
{
    public class FovRecipe
    {
        public string SubSysName { get; set; }
        public int FovId { get; set; }
        public string FovName { get; set; }
        public eFovUiPos UiPos { get; set; } = eFovUiPos.POS1;

        public CamRecipe CamRecipe { get; set; } = new CamRecipe();
        public CalFovRecipe CalFovRecipe { get; set; } = new CalFovRecipe();
        public RefPointRecipe RefPointRecipe { get; set; } = new RefPointRecipe();
        public PatternRecipe PatternRecipe { get; set; } = new PatternRecipe();

        /// <summary>The light levels (one per channel) the FOV's grab uses.</summary>
        public LightInfo LightInfo { get; set; } = new LightInfo();

        /// <summary>A &lt;Fov&gt; element; its sub-system is the parent element's.</summary>
        public XElement ToXml()
        {
            return new XElement("Fov",
                new XAttribute("Id", FovId),
                new XAttribute("Name", FovName),
                new XAttribute("UiPos", UiPos),
                new XAttribute("CamId", CamRecipe.CamId),
                new XAttribute("PixelSizeX", CalFovRecipe.PixelSize.X),
                new XAttribute("PixelSizeY", CalFovRecipe.PixelSize.Y),
                new XAttribute("ErrRotationX", CalFovRecipe.ErrRotationX.Degree),
                new XAttribute("RefOffsetX", RefPointRecipe.Offset.X),
                new XAttribute("RefOffsetY", RefPointRecipe.Offset.Y),
                new XAttribute("TrackingEnabled", PatternRecipe.TrackingParam.Enabled),
                new XAttribute("TrackingCount", PatternRecipe.TrackingParam.Count),
                new XAttribute("LightLevels", string.Join(",", LightInfo.Levels)));
        }

        /// <summary>Missing attributes keep their defaults.</summary>
        public static FovRecipe FromXml(string subSysName, XElement e)
        {
            var r = new FovRecipe { SubSysName = subSysName, FovId = (int)e.Attribute("Id"), FovName = (string)e.Attribute("Name") };
            r.UiPos = Parse(e, "UiPos", r.UiPos);
            r.CamRecipe.CamId = Parse(e, "CamId", r.CamRecipe.CamId);
            r.CalFovRecipe.PixelSize = new StaticPoint((double?)e.Attribute("PixelSizeX") ?? 1, (double?)e.Attribute("PixelSizeY") ?? 1);
            r.CalFovRecipe.ErrRotationX = Angle.CreateWithDegree((double?)e.Attribute("ErrRotationX") ?? 0);
            r.RefPointRecipe.Offset = new StaticPoint((double?)e.Attribute("RefOffsetX") ?? 0, (double?)e.Attribute("RefOffsetY") ?? 0);
            r.PatternRecipe.TrackingParam.Enabled = (bool?)e.Attribute("TrackingEnabled") ?? false;
            r.PatternRecipe.TrackingParam.Count = (int?)e.Attribute("TrackingCount") ?? r.PatternRecipe.TrackingParam.Count;
            var levels = (string)e.Attribute("LightLevels") ?? "";
            r.LightInfo.Levels = levels.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
            return r;
        }

        private static T Parse<T>(XElement e, string name, T defaultValue) where T : struct
        {
            var text = (string)e.Attribute(name);
            return text == null ? defaultValue : (T)Enum.Parse(typeof(T), text);
        }
    }
}
