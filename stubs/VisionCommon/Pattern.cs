// Stand-in for the framework's pattern (MilPattern): one kept pattern with its info, run and train parameters, model and mask.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Aurora.Api.DataType;
using Matrox.MatroxImagingLibrary;
using MilCommon;
using VisionCommon;

namespace MilPattern
{
    /// <summary>
    /// The agent keeps one per pattern index. Image-trained types keep the train ROI's grey pixels
    /// as their model and a mask of the same size (non-zero = masked).
    /// </summary>
    public class Pattern : IPatternFinder, IPatternTrain, IPatternMask, IPatternBlock
    {
        private readonly PatternAgentBase _agent;
        private IRunParam _runParam;
        private object _trainParam;
        private bool _isTrained;
        private byte[] _model;
        private byte[] _mask;
        private int _modelWidth;
        private int _modelHeight;

        public PatternInfo Info { get; set; }

        public Pattern(PatternAgentBase agent, PatternInfo info)
        {
            _agent = agent;
            Info = info;
            _runParam = CreateRunParam(info.PatternType);
            _trainParam = CreateTrainParam(info.PatternType);
        }

        static IRunParam CreateRunParam(ePatternType patternType)
        {
            switch (patternType)
            {
                case ePatternType.Correlation: return new PatternMatchingRunParam();
                case ePatternType.Line:
                case ePatternType.MultiLine: return new LineFinderRunParam();
                case ePatternType.Edge: return new EdgeFinderRunParam();
                case ePatternType.Caliper: return new CaliperRunParam();
                case ePatternType.Blob: return new BlobRunParam();
                case ePatternType.Barcode: return new CodeRunParam();
                case ePatternType.Brightness: return new BrightnessRunParam();
                case ePatternType.LineIntersection: return new LineIntersectionRunParam();
                case ePatternType.LineWidth: return new LineWidthRunParam();
                default: return new ModelFinderRunParam();
            }
        }

        static object CreateTrainParam(ePatternType patternType)
        {
            switch (patternType)
            {
                case ePatternType.Image: return new ImageModelFinderTrainParam();
                case ePatternType.Correlation: return new PatternMatchingTrainParam();
                case ePatternType.Shape: return new ShapeModelFinderTrainParam();
                default: return null;
            }
        }

        #region IPatternFinder
        public IRunParam GetRunParam()
        {
            return _runParam.Clone();
        }

        public int SetRunParam(IRunParam runParam)
        {
            if (runParam == null)
            {
                return ErrorCodes.FUNC_FAIL;
            }
            _runParam = runParam.Clone();
            return ErrorCodes.FUNC_OK;
        }

        public int Save()
        {
            return _agent.Write(this);
        }
        #endregion

        #region IPatternTrain
        public bool IsTrained()
        {
            return _isTrained;
        }

        public object GetTrainParam()
        {
            return (_trainParam as ImageTrainParam)?.Clone() ?? (object)(_trainParam as ShapeModelFinderTrainParam)?.Clone();
        }

        /// <summary>
        /// An image train param needs an image and a ROI inside it; the ROI's pixels (axis box)
        /// become the model and the origin is kept relative to the ROI. A shape param needs the
        /// sizes of its model type. Only the kind of param the pattern type trains with is taken.
        /// </summary>
        public int Train(object trainParam)
        {
            if (trainParam is ImageTrainParam imageParam && _trainParam is ImageTrainParam)
            {
                if (imageParam.TrainImage == MIL.M_NULL || ROI.IsNullOrEmpty(imageParam.TrainRoi))
                {
                    return ErrorCodes.FUNC_FAIL;
                }
                byte[] pixels = ImgPreProcessor.GetPixels(imageParam.TrainImage, out int width, out int height);
                ROI roi = imageParam.TrainRoi;
                if (!IsInside(roi, width, height))
                {
                    return ErrorCodes.FUNC_FAIL;
                }
                _model = Crop(pixels, width, roi, out _modelWidth, out _modelHeight);
                _mask = new byte[_model.Length];

                ImageTrainParam kept = imageParam.Clone();
                kept.TrainImage = MIL.M_NULL;
                Cross origin = kept.TrainOrigin ?? new Cross(new ImagePoint(roi.CenterX, roi.CenterY));
                kept.TrainOrigin = origin;
                kept.TrainOriginInModel = new Cross(new ImagePoint(origin.Origin.X - roi.Left, origin.Origin.Y - roi.Top), origin.Angle.Clone() as Angle, origin.Length);
                _trainParam = kept;
            }
            else if (trainParam is ShapeModelFinderTrainParam shapeParam && _trainParam is ShapeModelFinderTrainParam && shapeParam.IsValid())
            {
                _trainParam = shapeParam.Clone();
            }
            else
            {
                return ErrorCodes.FUNC_FAIL;
            }
            _isTrained = true;
            return ErrorCodes.FUNC_OK;
        }
        #endregion

        #region IPatternMask
        public MIL_ID GetGrayModelImage()
        {
            return ToBuffer(_model);
        }

        public MIL_ID GetMaskImage()
        {
            return ToBuffer(_mask);
        }

        /// <summary>Takes the mask's pixels; it must have the model's size.</summary>
        public int SetMaskImage(MIL_ID maskImage)
        {
            if (_model == null)
            {
                return ErrorCodes.FUNC_FAIL;
            }
            byte[] pixels = ImgPreProcessor.GetPixels(maskImage, out int width, out int height);
            if (width != _modelWidth || height != _modelHeight)
            {
                return ErrorCodes.FUNC_FAIL;
            }
            _mask = pixels;
            return ErrorCodes.FUNC_OK;
        }

        /// <summary>Moves the origin within the model; the image origin follows from the train ROI.</summary>
        public int SetTrainOrigin(Cross trainOriginInModel)
        {
            if (!_isTrained || !(_trainParam is ImageTrainParam imageParam))
            {
                return ErrorCodes.FUNC_FAIL;
            }
            imageParam.TrainOriginInModel = trainOriginInModel.Clone() as Cross;
            imageParam.TrainOrigin = new Cross(new ImagePoint(imageParam.TrainRoi.Left + trainOriginInModel.Origin.X, imageParam.TrainRoi.Top + trainOriginInModel.Origin.Y),
                trainOriginInModel.Angle.Clone() as Angle, trainOriginInModel.Length);
            return ErrorCodes.FUNC_OK;
        }

        MIL_ID ToBuffer(byte[] pixels)
        {
            if (pixels == null)
            {
                return MIL.M_NULL;
            }
            MIL_ID image = MilEnvironment.GetCompatibleGrayImageBuffer(new ImageSize { Width = _modelWidth, Height = _modelHeight, Channel = 1, BitDepth = 8 }, Info.MilSystemId);
            MIL.MbufPut(image, pixels);
            return image;
        }
        #endregion

        #region IPatternBlock
        public List<int> GetPatternBlockIds()
        {
            var blockParam = _runParam as LineIntersectionRunParam;
            return new List<int> { blockParam?.PatternId1 ?? -1, blockParam?.PatternId2 ?? -1 };
        }
        #endregion

        #region Find
        /// <summary>
        /// Searches the pixels of the (pre-processed) find ROI for what the pattern type looks for
        /// (see ImageFinder): found where it is, NotFound when it is not there, when a pattern that
        /// trains is trained and the ROI lies inside the image. An empty ROI means the whole image.
        /// </summary>
        public PatternResult Find(MIL_ID image, ROI findRoi)
        {
            var result = new PatternResult();
            if (image == MIL.M_NULL || (PatternConstants.IsTrainType(Info.PatternType) && !_isTrained))
            {
                return result;
            }
            byte[] pixels = ImgPreProcessor.GetPixels(image, out int width, out int height);
            ROI roi = ROI.IsNullOrEmpty(findRoi) ? new ROI(0, 0, width, height) : findRoi.Clone() as ROI;
            result.FindRoi = roi;
            if (!IsInside(roi, width, height))
            {
                return result;
            }
            ROI box = ImageFinder.GetBounds(roi, width, height);
            byte[] area = Crop(pixels, width, box, out int areaWidth, out int areaHeight);
            ImgPreProcessor.Process(area, areaWidth, areaHeight, Info.PreProcParam);
            BaseResult found = Find(new ImageFinder(area, areaWidth, areaHeight, box), roi);
            if (found != null)
            {
                result.Status = eFoundStatus.OK;
                result.Results.Add(found);
            }
            return result;
        }

        BaseResult Find(ImageFinder finder, ROI roi)
        {
            switch (Info.PatternType)
            {
                case ePatternType.Line:
                case ePatternType.MultiLine:
                case ePatternType.Edge:
                    return finder.FindStep(roi);
                case ePatternType.Caliper:
                    return finder.FindCaliper(roi);
                case ePatternType.Blob:
                    return finder.FindBlob();
                case ePatternType.Barcode:
                    return finder.FindCode();
                case ePatternType.Brightness:
                    return finder.MeanGrey(roi);
            }
            if (_trainParam is ImageTrainParam imageParam)
            {
                return finder.FindModel(_model, _mask, _modelWidth, _modelHeight, imageParam.TrainOriginInModel, false);
            }
            if (_trainParam is ShapeModelFinderTrainParam shapeParam)
            {
                byte[] shape = ImageFinder.DrawShape(shapeParam, out int shapeWidth, out int shapeHeight, out Cross origin);
                return finder.FindModel(shape, null, shapeWidth, shapeHeight, origin, true);
            }
            return null;
        }

        static bool IsInside(ROI roi, int width, int height)
        {
            return roi.Left >= 0 && roi.Top >= 0 && roi.Right <= width && roi.Bottom <= height;
        }

        static byte[] Crop(byte[] pixels, int width, ROI roi, out int cropWidth, out int cropHeight)
        {
            int left = (int)roi.Left;
            int top = (int)roi.Top;
            cropWidth = Math.Max(1, (int)roi.Width);
            cropHeight = Math.Max(1, (int)roi.Height);
            var crop = new byte[cropWidth * cropHeight];
            for (int y = 0; y < cropHeight; y++)
            {
                Array.Copy(pixels, (top + y) * width + left, crop, y * cropWidth, Math.Min(cropWidth, width - left));
            }
            return crop;
        }
        #endregion

        #region Xml
        internal XElement ToXml()
        {
            var e = new XElement("Pattern",
                new XAttribute("Scope", Info.PatternIndex.Scope),
                new XAttribute("PatternId", Info.GetPatternId()),
                new XAttribute("PatternSubId", Info.GetPatternSubId()),
                new XAttribute("IsTrained", _isTrained),
                Write("Info", Info),
                Write("RunParam", _runParam));
            if (_trainParam != null)
            {
                e.Add(Write("TrainParam", _trainParam));
            }
            if (_model != null)
            {
                e.Add(new XElement("Model", new XAttribute("Width", _modelWidth), new XAttribute("Height", _modelHeight),
                    new XElement("Pixels", Convert.ToBase64String(_model)), new XElement("Mask", Convert.ToBase64String(_mask))));
            }
            return e;
        }

        /// <summary>The index is a copy of one of the same scope with the stored ids.</summary>
        internal static Pattern FromXml(PatternAgentBase agent, XElement e, PatternIndex sameScope)
        {
            var info = (PatternInfo)Read(e.Element("Info"), null);
            info.PatternIndex = (PatternIndex)sameScope.Clone();
            info.PatternIndex.PatternId = (int)e.Attribute("PatternId");
            info.PatternIndex.PatternSubId = (int)e.Attribute("PatternSubId");
            var pattern = new Pattern(agent, info)
            {
                _runParam = (IRunParam)Read(e.Element("RunParam"), null),
                _trainParam = e.Element("TrainParam") == null ? null : Read(e.Element("TrainParam"), null),
                _isTrained = (bool)e.Attribute("IsTrained"),
            };
            XElement model = e.Element("Model");
            if (model != null)
            {
                pattern._modelWidth = (int)model.Attribute("Width");
                pattern._modelHeight = (int)model.Attribute("Height");
                pattern._model = Convert.FromBase64String(model.Element("Pixels").Value);
                pattern._mask = Convert.FromBase64String(model.Element("Mask").Value);
            }
            return pattern;
        }

        static IEnumerable<PropertyInfo> Props(Type type)
        {
            return type.GetProperties().Where(p => p.CanRead && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0);
        }

        /// <summary>
        /// Public read-write properties: plain values as attributes, ROI and Cross by their
        /// numbers, lists as items, other objects nested. MIL ids and the index are not kept.
        /// </summary>
        static XElement Write(string name, object obj)
        {
            var e = new XElement(name, new XAttribute("Type", obj.GetType().FullName));
            foreach (PropertyInfo p in Props(obj.GetType()))
            {
                switch (p.GetValue(obj))
                {
                    case null:
                    case MIL_ID _:
                    case PatternIndex _:
                        break;
                    case ROI roi:
                        e.Add(new XElement(p.Name, new XAttribute("Left", roi.Left), new XAttribute("Top", roi.Top),
                            new XAttribute("Width", roi.Width), new XAttribute("Height", roi.Height), new XAttribute("Degree", roi.Angle.Degree)));
                        break;
                    case Cross cross:
                        e.Add(new XElement(p.Name, new XAttribute("X", cross.Origin.X), new XAttribute("Y", cross.Origin.Y),
                            new XAttribute("Degree", cross.Angle.Degree), new XAttribute("Length", cross.Length)));
                        break;
                    case object v when v is string || v is ValueType:
                        e.Add(new XAttribute(p.Name, Convert.ToString(v, CultureInfo.InvariantCulture)));
                        break;
                    case IList list:
                        e.Add(new XElement(p.Name, list.Cast<object>().Select(i => new XElement("Item", i))));
                        break;
                    case object v:
                        e.Add(Write(p.Name, v));
                        break;
                }
            }
            return e;
        }

        /// <summary>Fills obj (or a new object of the stored type) from what Write wrote.</summary>
        static object Read(XElement e, object obj)
        {
            obj = obj ?? Activator.CreateInstance(Type.GetType((string)e.Attribute("Type")));
            foreach (PropertyInfo p in Props(obj.GetType()))
            {
                Type type = p.PropertyType;
                XAttribute a = e.Attribute(p.Name);
                XElement c = e.Element(p.Name);
                if (a != null)
                {
                    p.SetValue(obj, Parse(a.Value, type));
                }
                else if (c == null)
                {
                    continue;
                }
                else if (type == typeof(ROI))
                {
                    double left = (double)c.Attribute("Left"), top = (double)c.Attribute("Top");
                    p.SetValue(obj, new ROI(left, top, left + (double)c.Attribute("Width"), top + (double)c.Attribute("Height"), Angle.CreateWithDegree((double)c.Attribute("Degree"))));
                }
                else if (type == typeof(Cross))
                {
                    p.SetValue(obj, new Cross(new ImagePoint((double)c.Attribute("X"), (double)c.Attribute("Y")), Angle.CreateWithDegree((double)c.Attribute("Degree")), (double)c.Attribute("Length")));
                }
                else if (typeof(IList).IsAssignableFrom(type))
                {
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (XElement item in c.Elements())
                    {
                        list.Add(Parse(item.Value, type.GetGenericArguments()[0]));
                    }
                    p.SetValue(obj, list);
                }
                else
                {
                    p.SetValue(obj, Read(c, p.GetValue(obj)));
                }
            }
            return obj;
        }

        static object Parse(string text, Type type)
        {
            return type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
        #endregion
    }
}
