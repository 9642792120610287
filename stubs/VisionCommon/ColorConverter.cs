// Stand-in for the vision framework's colour conversion (MilCommon): eColor to a MIL colour value.
using Matrox.MatroxImagingLibrary;
using VisionCommon;

namespace MilCommon
{
    public static class ColorConverter
    {
        /// <summary>MIL colour: 0x40 tag, then blue, green, red bytes (as 0x40FF0000 is blue in the display code).</summary>
        public static MIL_INT Rgb(int r, int g, int b)
        {
            return (MIL_INT)(0x40000000L | (long)r | ((long)g << 8) | ((long)b << 16));
        }

        public static MIL_INT ConvertColor(eColor color)
        {
            switch (color)
            {
                case eColor.Red: return Rgb(255, 0, 0);
                case eColor.Green: return Rgb(0, 255, 0);
                case eColor.Blue: return Rgb(0, 0, 255);
                case eColor.Yellow: return Rgb(255, 255, 0);
                case eColor.Orange: return Rgb(255, 165, 0);
                case eColor.DodgerBlue: return Rgb(30, 144, 255);
                case eColor.Tomato: return Rgb(255, 99, 71);
                case eColor.DARK_YELLOW: return Rgb(204, 204, 0);
                case eColor.FindRoi: return Rgb(0, 255, 255);
                case eColor.ROI: return Rgb(50, 205, 50);
                case eColor.New: return Rgb(255, 0, 255);
                default: return Rgb(255, 255, 255);
            }
        }
    }
}
