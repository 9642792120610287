// Stand-in for the framework's mask region helper (MilPattern): splits a model into a grid and masks one cell.
using System.Collections.Generic;
using Matrox.MatroxImagingLibrary;

namespace MilPattern
{
    /// <summary>
    /// A layout is "RowsxCols", e.g. "2x2". Regions are numbered row by row from 0.
    /// </summary>
    public static class MaskRegionUtil
    {
        /// <summary>Layouts of at most four regions, one sub-pattern (ids 1 to 5) per region.</summary>
        public static IEnumerable<string> GetMaskLayoutForSubPatternWithMask()
        {
            return new List<string> { "1x2", "2x1", "1x3", "3x1", "2x2", "1x4", "4x1" };
        }

        public static int GetMaskLayoutRowCount(string maskLayout)
        {
            return int.Parse(maskLayout.Split('x')[0]);
        }

        public static int GetMaskLayoutColCount(string maskLayout)
        {
            return int.Parse(maskLayout.Split('x')[1]);
        }

        public static int GetRegionCount(string maskLayout)
        {
            return GetMaskLayoutRowCount(maskLayout) * GetMaskLayoutColCount(maskLayout);
        }

        /// <summary>Sets the pixels of region regionNo to 255 (masked); the rest of the image is left as it is.</summary>
        public static void SetMaskToImage(MIL_ID maskImage, int rows, int cols, int regionNo)
        {
            byte[] pixels = ImgPreProcessor.GetPixels(maskImage, out int width, out int height);
            int row = regionNo / cols;
            int col = regionNo % cols;
            for (int y = row * height / rows; y < (row + 1) * height / rows; y++)
            {
                for (int x = col * width / cols; x < (col + 1) * width / cols; x++)
                {
                    pixels[y * width + x] = 255;
                }
            }
            MIL.MbufPut(maskImage, pixels);
        }
    }
}
