// Stand-in for the framework's image pre-processor (MilPattern): filters, binarization and morphology on grey pixels.
using System;
using System.IO;
using System.Linq;
using Aurora.Api.DataType;
using Matrox.MatroxImagingLibrary;
using MilCommon;
using VisionCommon;

namespace MilPattern
{
    public static class ImgPreProcessor
    {
        /// <summary>A new 8-bit grey buffer with the source processed by the enabled steps; the caller frees it.</summary>
        public static MIL_ID GetPreProcessedImage(MIL_ID srcImage, PreProcessingParam param)
        {
            byte[] pixels = GetPixels(srcImage, out int width, out int height);
            Process(pixels, width, height, param);
            ApplyMaskingImage(pixels, width, height, param.CustomizeMaskParam, MilEnvironment.GetSystemOfBuffer(srcImage));
            MIL_ID dstImage = MilEnvironment.GetCompatibleGrayImageBuffer(new ImageSize { Width = width, Height = height, Channel = 1, BitDepth = 8 }, MilEnvironment.GetSystemOfBuffer(srcImage));
            MIL.MbufPut(dstImage, pixels);
            return dstImage;
        }

        /// <summary>Runs the enabled steps in place: filters, then binarization, then morphology (binarized only).</summary>
        internal static void Process(byte[] pixels, int width, int height, PreProcessingParam param)
        {
            if (param.FilParam.Enabled)
            {
                for (int i = 0; i < Math.Min(param.FilParam.Types.Count, param.FilParam.RepeatCounts.Count); i++)
                {
                    for (int n = 0; n < param.FilParam.RepeatCounts[i]; n++)
                    {
                        Filter(pixels, width, height, param.FilParam.Types[i]);
                    }
                }
            }
            if (param.BinaryEnabled())
            {
                var bin = param.BinParam;
                byte fg = bin.Foreground == eMilForegroundColor.White ? (byte)255 : (byte)0;
                for (int i = 0; i < pixels.Length; i++)
                {
                    pixels[i] = bin.ThresholdLow <= pixels[i] && pixels[i] <= bin.ThresholdHigh ? fg : (byte)(255 - fg);
                }
                if (param.MorphParam.Enabled)
                {
                    for (int i = 0; i < Math.Min(param.MorphParam.Types.Count, param.MorphParam.RepeatCounts.Count); i++)
                    {
                        for (int n = 0; n < param.MorphParam.RepeatCounts[i]; n++)
                        {
                            Morph(pixels, width, height, param.MorphParam.Types[i]);
                        }
                    }
                }
            }
        }

        static void Filter(byte[] pixels, int width, int height, eFilteringType type)
        {
            switch (type)
            {
                case eFilteringType.SMOOTH:
                    Neighbourhood(pixels, width, height, (p, n, count) => (byte)(Sum(n, count) / count));
                    break;
                case eFilteringType.MEDIAN:
                    Neighbourhood(pixels, width, height, (p, n, count) => { Array.Sort(n, 0, count); return n[count / 2]; });
                    break;
                case eFilteringType.SHARPEN:
                    Neighbourhood(pixels, width, height, (p, n, count) => (byte)Math.Max(0, Math.Min(255, 2 * p - Sum(n, count) / count)));
                    break;
            }
        }

        static void Morph(byte[] pixels, int width, int height, eMorphologyType type)
        {
            switch (type)
            {
                case eMorphologyType.Erode:
                    Neighbourhood(pixels, width, height, (p, n, count) => { Array.Sort(n, 0, count); return n[0]; });
                    break;
                case eMorphologyType.Dilate:
                    Neighbourhood(pixels, width, height, (p, n, count) => { Array.Sort(n, 0, count); return n[count - 1]; });
                    break;
                case eMorphologyType.Open:
                    Morph(pixels, width, height, eMorphologyType.Erode);
                    Morph(pixels, width, height, eMorphologyType.Dilate);
                    break;
                case eMorphologyType.Close:
                    Morph(pixels, width, height, eMorphologyType.Dilate);
                    Morph(pixels, width, height, eMorphologyType.Erode);
                    break;
            }
        }

        static int Sum(byte[] n, int count)
        {
            int sum = 0;
            for (int i = 0; i < count; i++)
            {
                sum += n[i];
            }
            return sum;
        }

        /// <summary>Replaces each pixel by op(pixel, its 3x3 neighbours clipped at the borders, their count).</summary>
        static void Neighbourhood(byte[] pixels, int width, int height, Func<byte, byte[], int, byte> op)
        {
            var src = (byte[])pixels.Clone();
            var n = new byte[9];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int count = 0;
                    for (int yy = Math.Max(0, y - 1); yy <= Math.Min(height - 1, y + 1); yy++)
                    {
                        for (int xx = Math.Max(0, x - 1); xx <= Math.Min(width - 1, x + 1); xx++)
                        {
                            n[count++] = src[yy * width + xx];
                        }
                    }
                    pixels[y * width + x] = op(src[y * width + x], n, count);
                }
            }
        }

        /// <summary>
        /// Blackens the pixels where the chosen image of the MaskingImages folder is black; a missing
        /// file or one of another size masks nothing.
        /// </summary>
        static void ApplyMaskingImage(byte[] pixels, int width, int height, PreProcessingParam.MaskingParam mask, MIL_ID systemId)
        {
            string path = Path.Combine(VisionSettingManager.VisionSetting.RootDirPath, "MaskingImages", mask.MaskingImageName);
            if (!mask.Enabled || mask.MaskingImageName == "" || !File.Exists(path)) return;
            MIL_ID maskImage = MIL.M_NULL;
            MIL.MbufRestore(path, systemId, ref maskImage);
            byte[] maskPixels = GetPixels(maskImage, out int maskWidth, out int maskHeight);
            MilEnvironment.FreeImage(maskImage);
            if (maskWidth != width || maskHeight != height) return;
            for (int i = 0; i < pixels.Length; i++)
            {
                if (maskPixels[i] == 0) pixels[i] = 0;
            }
        }

        /// <summary>The first band of a buffer as 8-bit grey, row by row (deeper pixels keep their top 8 bits).</summary>
        internal static byte[] GetPixels(MIL_ID image, out int width, out int height)
        {
            ImageSize size = MilEnvironment.GetImageSize(image);
            width = size.Width;
            height = size.Height;
            int bytesPerPixel = size.BitDepth > 8 ? 2 : 1;
            var all = new byte[width * height * Math.Max(1, size.Channel) * bytesPerPixel];
            MIL.MbufGet(image, all);
            var pixels = new byte[width * height];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = bytesPerPixel == 1 ? all[i] : (byte)((all[2 * i] | all[2 * i + 1] << 8) >> (size.BitDepth - 8));
            }
            return pixels;
        }
    }
}
