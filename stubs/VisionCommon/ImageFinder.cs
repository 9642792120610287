// Stand-in for the framework's finders (MilPattern): what each pattern type looks for, searched in the grey pixels of a find ROI.
using System;
using System.Linq;
using MilCommon;
using VisionCommon;
using ZXing;

namespace MilPattern
{
    /// <summary>
    /// The (pre-processed) grey pixels of a find ROI's bounding box, whose upper-left pixel is
    /// (Left, Top) of the image. Each Find answers where the thing sought is, in image pixels
    /// (pixel centres on whole numbers), or null when it is not there. A ROI's angle turns its
    /// width axis to (cos, -sin) and its height axis to (sin, cos), as the display draws it.
    /// </summary>
    internal class ImageFinder
    {
        /// <summary>The lowest model score (correlation x 100) that counts as found.</summary>
        public const double Acceptance = 70;
        /// <summary>The weakest grey step, or the least spread of a blob's ROI, that counts as something there.</summary>
        public const double MinContrast = 10;
        /// <summary>Ground around a shape model, in pixels.</summary>
        const int ShapeMargin = 4;

        readonly byte[] _pixels;
        readonly int _width;
        readonly int _height;
        readonly int _left;
        readonly int _top;

        public ImageFinder(byte[] pixels, int width, int height, ROI box)
        {
            _pixels = pixels;
            _width = width;
            _height = height;
            _left = (int)box.Left;
            _top = (int)box.Top;
        }

        /// <summary>The box around the ROI's turned corners, in whole pixels, within the image.</summary>
        public static ROI GetBounds(ROI roi, int imageWidth, int imageHeight)
        {
            double c = Math.Abs(Math.Cos(roi.Angle.Radian)), s = Math.Abs(Math.Sin(roi.Angle.Radian));
            double halfX = (c * roi.Width + s * roi.Height) / 2, halfY = (s * roi.Width + c * roi.Height) / 2;
            return new ROI(Math.Max(0, Math.Floor(roi.CenterX - halfX)), Math.Max(0, Math.Floor(roi.CenterY - halfY)),
                Math.Min(imageWidth, Math.Ceiling(roi.CenterX + halfX)), Math.Min(imageHeight, Math.Ceiling(roi.CenterY + halfY)));
        }

        /// <summary>The image point at (du, dv) from the ROI's centre along its width and height axes.</summary>
        static ImagePoint ToImage(ROI roi, double du, double dv)
        {
            double c = Math.Cos(roi.Angle.Radian), s = Math.Sin(roi.Angle.Radian);
            return new ImagePoint(roi.CenterX - 0.5 + du * c + dv * s, roi.CenterY - 0.5 - du * s + dv * c);
        }

        /// <summary>
        /// Where two line results cross; each runs through its point along its ROI's height axis.
        /// Null for parallel lines.
        /// </summary>
        public static ImagePoint Intersect(BaseResult line1, BaseResult line2)
        {
            double dx1 = Math.Sin(line1.Angle.Radian), dy1 = Math.Cos(line1.Angle.Radian);
            double dx2 = Math.Sin(line2.Angle.Radian), dy2 = Math.Cos(line2.Angle.Radian);
            double det = dx1 * dy2 - dy1 * dx2;
            if (Math.Abs(det) < 1e-9)
            {
                return null;
            }
            double px = line2.ImagePosition.X - line1.ImagePosition.X, py = line2.ImagePosition.Y - line1.ImagePosition.Y;
            double t = (px * dy2 - py * dx2) / det;
            return new ImagePoint(line1.ImagePosition.X + t * dx1, line1.ImagePosition.Y + t * dy1);
        }

        #region Steps: line, edge, caliper
        /// <summary>The grey profile across the ROI's width, each value the mean along its height, both at its angle.</summary>
        double[] Profile(ROI roi)
        {
            int w = Math.Max(1, (int)roi.Width), h = Math.Max(1, (int)roi.Height);
            var profile = new double[w];
            for (int u = 0; u < w; u++)
            {
                for (int v = 0; v < h; v++)
                {
                    ImagePoint p = ToImage(roi, u - (w - 1) / 2.0, v - (h - 1) / 2.0);
                    int x = Math.Max(0, Math.Min(_width - 1, (int)Math.Round(p.X) - _left));
                    int y = Math.Max(0, Math.Min(_height - 1, (int)Math.Round(p.Y) - _top));
                    profile[u] += _pixels[y * _width + x];
                }
                profile[u] /= h;
            }
            return profile;
        }

        /// <summary>The step after profile[u] that is strongest by the measure; -1 when that is below MinContrast.</summary>
        static int StrongestStep(double[] profile, Func<double, double> strength)
        {
            int best = -1;
            double bestStrength = 0;
            for (int u = 0; u + 1 < profile.Length; u++)
            {
                double value = strength(profile[u + 1] - profile[u]);
                if (value > bestStrength)
                {
                    best = u;
                    bestStrength = value;
                }
            }
            return bestStrength >= MinContrast ? best : -1;
        }

        /// <summary>On the ROI's middle line, at place u + 0.5 across its width (between the steps' two values).</summary>
        static BaseResult StepResult(ROI roi, double u, double step)
        {
            return new BaseResult
            {
                ImagePosition = ToImage(roi, u + 0.5 - (Math.Max(1, (int)roi.Width) - 1) / 2.0, 0),
                Angle = roi.Angle.Clone() as Angle,
                Score = Math.Min(100, Math.Abs(step) * 100 / 255),
            };
        }

        /// <summary>The strongest step across the ROI: a line through it at the ROI's angle, or an edge point.</summary>
        public BaseResult FindStep(ROI roi)
        {
            double[] profile = Profile(roi);
            int u = StrongestStep(profile, Math.Abs);
            return u < 0 ? null : StepResult(roi, u, profile[u + 1] - profile[u]);
        }

        /// <summary>The strongest rising and the strongest falling step; the result is at their midpoint.</summary>
        public BaseResult FindCaliper(ROI roi)
        {
            double[] profile = Profile(roi);
            int rising = StrongestStep(profile, d => d);
            int falling = StrongestStep(profile, d => -d);
            if (rising < 0 || falling < 0)
            {
                return null;
            }
            double contrast = (profile[rising + 1] - profile[rising] + profile[falling] - profile[falling + 1]) / 2;
            return StepResult(roi, (rising + falling) / 2.0, contrast);
        }
        #endregion

        #region Blob, barcode, brightness
        /// <summary>The pixels brighter than halfway between the darkest and the brightest, at their centroid, scored by their share.</summary>
        public BaseResult FindBlob()
        {
            byte min = _pixels.Min(), max = _pixels.Max();
            if (max - min < MinContrast)
            {
                return null;
            }
            double threshold = (min + max) / 2.0, sumX = 0, sumY = 0;
            int count = 0;
            for (int i = 0; i < _pixels.Length; i++)
            {
                if (_pixels[i] > threshold)
                {
                    count++;
                    sumX += i % _width;
                    sumY += i / _width;
                }
            }
            return new BaseResult { ImagePosition = new ImagePoint(_left + sumX / count, _top + sumY / count), Score = 100.0 * count / _pixels.Length };
        }

        /// <summary>Decoded by ZXing.Net; the result is at the middle of the decoded result points.</summary>
        public BaseResult FindCode()
        {
            var reader = new BarcodeReaderGeneric();
            reader.Options.TryHarder = true;
            Result code = reader.Decode(new RGBLuminanceSource(_pixels, _width, _height, RGBLuminanceSource.BitmapFormat.Gray8));
            if (code == null || code.ResultPoints.Length == 0)
            {
                return null;
            }
            return new BaseResult
            {
                ImagePosition = new ImagePoint(_left + code.ResultPoints.Average(p => p.X), _top + code.ResultPoints.Average(p => p.Y)),
                Score = 100,
            };
        }

        /// <summary>The mean grey level (0 to 100) at the ROI's centre.</summary>
        public BaseResult MeanGrey(ROI roi)
        {
            return new BaseResult
            {
                ImagePosition = new ImagePoint(roi.CenterX, roi.CenterY),
                Angle = roi.Angle.Clone() as Angle,
                Score = _pixels.Length == 0 ? 0 : _pixels.Average(p => p) * 100.0 / 255.0,
            };
        }
        #endregion

        #region Model: image, correlation, shape
        /// <summary>
        /// Searches for the model by normalised grey correlation over its unmasked pixels (mask
        /// non-zero = masked, null = none), coarse to fine: first every place on images shrunk so
        /// that the model keeps at least 8 pixels a side, then at each finer level (half the
        /// shrink, down to full resolution) the places around the best one so far. The result is
        /// the best place plus the origin in the model, scored by the correlation x 100; with
        /// eitherPolarity an inverted match (dark for bright) counts as well. Null below Acceptance.
        /// </summary>
        public BaseResult FindModel(byte[] model, byte[] mask, int modelWidth, int modelHeight, Cross originInModel, bool eitherPolarity)
        {
            if (model == null || modelWidth > _width || modelHeight > _height)
            {
                return null;
            }
            int factor = 1;
            while (Math.Min(modelWidth, modelHeight) / (factor * 2) >= 8)
            {
                factor *= 2;
            }
            int bestX = -1, bestY = -1;
            double bestScore = 0;
            for (int f = factor; f >= 1; f /= 2)
            {
                double[] image = Shrink(i => _pixels[i], _width, _height, f, out int iw, out int ih);
                double[] modelLevel = Shrink(i => model[i], modelWidth, modelHeight, f, out int mw, out int mh);
                double[] maskLevel = Shrink(i => mask != null && mask[i] != 0 ? 1 : 0, modelWidth, modelHeight, f, out _, out _);
                int[] cells = Enumerable.Range(0, mw * mh).Where(i => maskLevel[i] < 0.5).ToArray();
                if (cells.Length == 0)
                {
                    return null;
                }
                double mean = cells.Average(i => modelLevel[i]);
                double[] centred = cells.Select(i => modelLevel[i] - mean).ToArray();
                double modelSquares = centred.Sum(v => v * v);
                if (modelSquares <= 1e-9)
                {
                    return null;
                }
                int[] offsets = cells.Select(i => i / mw * iw + i % mw).ToArray();
                int x0 = 0, x1 = iw - mw, y0 = 0, y1 = ih - mh;
                if (bestX >= 0)
                {
                    x0 = Math.Max(0, bestX * 2 - 2);
                    x1 = Math.Min(x1, bestX * 2 + 2);
                    y0 = Math.Max(0, bestY * 2 - 2);
                    y1 = Math.Min(y1, bestY * 2 + 2);
                }
                bestScore = double.MinValue;
                for (int oy = y0; oy <= y1; oy++)
                {
                    for (int ox = x0; ox <= x1; ox++)
                    {
                        double correlation = Correlate(image, oy * iw + ox, offsets, centred, modelSquares);
                        double score = eitherPolarity ? Math.Abs(correlation) : correlation;
                        if (score > bestScore)
                        {
                            bestScore = score;
                            bestX = ox;
                            bestY = oy;
                        }
                    }
                }
            }
            if (bestScore * 100 < Acceptance)
            {
                return null;
            }
            return new BaseResult
            {
                ImagePosition = new ImagePoint(_left + bestX + originInModel.Origin.X, _top + bestY + originInModel.Origin.Y),
                Angle = originInModel.Angle.Clone() as Angle,
                Score = bestScore * 100,
            };
        }

        /// <summary>The correlation of the image at start + offsets with the centred model values; 0 on a flat image.</summary>
        static double Correlate(double[] image, int start, int[] offsets, double[] centred, double modelSquares)
        {
            double sum = 0, squares = 0, cross = 0;
            for (int k = 0; k < offsets.Length; k++)
            {
                double v = image[start + offsets[k]];
                sum += v;
                squares += v * v;
                cross += v * centred[k];
            }
            double imageSquares = squares - sum * sum / offsets.Length;
            return imageSquares <= 1e-9 ? 0 : cross / Math.Sqrt(imageSquares * modelSquares);
        }

        /// <summary>Each f x f block's mean value; a part block at the right or bottom is left out.</summary>
        static double[] Shrink(Func<int, double> value, int width, int height, int f, out int shrunkWidth, out int shrunkHeight)
        {
            shrunkWidth = width / f;
            shrunkHeight = height / f;
            var shrunk = new double[shrunkWidth * shrunkHeight];
            for (int y = 0; y < shrunkHeight * f; y++)
            {
                for (int x = 0; x < shrunkWidth * f; x++)
                {
                    shrunk[y / f * shrunkWidth + x / f] += value(y * width + x);
                }
            }
            for (int i = 0; i < shrunk.Length; i++)
            {
                shrunk[i] /= f * f;
            }
            return shrunk;
        }

        /// <summary>
        /// The shape that the param describes, filled (255) on a ground (0) of ShapeMargin pixels;
        /// the origin is its centre.
        /// </summary>
        public static byte[] DrawShape(ShapeModelFinderTrainParam param, out int width, out int height, out Cross origin)
        {
            double w = param.Width, h = param.Height;
            switch (param.ModelType)
            {
                case eModelType.eCircle:
                    w = h = 2 * param.Radius;
                    break;
                case eModelType.eRing:
                    w = h = 2 * param.OuterRadius;
                    break;
                case eModelType.eSquare:
                    h = w;
                    break;
            }
            width = (int)Math.Ceiling(w) + 2 * ShapeMargin;
            height = (int)Math.Ceiling(h) + 2 * ShapeMargin;
            origin = new Cross(new ImagePoint((width - 1) / 2.0, (height - 1) / 2.0));
            var shape = new byte[width * height];
            for (int i = 0; i < shape.Length; i++)
            {
                double dx = i % width - origin.Origin.X, dy = i / width - origin.Origin.Y;
                shape[i] = IsInShape(param, Math.Abs(dx), dy, w / 2, h / 2) ? (byte)255 : (byte)0;
            }
            return shape;
        }

        /// <summary>Whether (±ax, dy) from the centre is inside the shape of half sizes hw x hh; y grows downwards.</summary>
        static bool IsInShape(ShapeModelFinderTrainParam param, double ax, double dy, double hw, double hh)
        {
            double ay = Math.Abs(dy), r2 = ax * ax + dy * dy;
            switch (param.ModelType)
            {
                case eModelType.eCircle:
                    return r2 <= param.Radius * param.Radius;
                case eModelType.eRing:
                    return param.InnerRadius * param.InnerRadius <= r2 && r2 <= param.OuterRadius * param.OuterRadius;
                case eModelType.eEllipse:
                    return (ax / hw) * (ax / hw) + (ay / hh) * (ay / hh) <= 1;
                case eModelType.eCapsule:
                    double radius = Math.Min(hw, hh), ex = Math.Max(0, ax - (hw - radius)), ey = Math.Max(0, ay - (hh - radius));
                    return ex * ex + ey * ey <= radius * radius;
                case eModelType.eCross:
                    return (ax <= hw && ay <= param.VerticalThickness / 2) || (ax <= param.HorizontalThickness / 2 && ay <= hh);
                case eModelType.eUShape:
                    return ax <= hw && ay <= hh && (ax >= hw - param.HorizontalThickness || dy >= hh - param.VerticalThickness);
                default:
                    return ax <= hw && ay <= hh;
            }
        }
        #endregion
    }
}
