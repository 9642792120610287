// Stand-in for the vision framework's ready-made MIL colour values (MilCommon).
using Matrox.MatroxImagingLibrary;

namespace MilCommon
{
    public static class GraphicColors
    {
        public static readonly MIL_INT SkyBlue = ColorConverter.Rgb(135, 206, 235);
    }
}
