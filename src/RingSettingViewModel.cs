/*
 * Lets the user place and size a red guide shape over the camera image while editing a copy of a
 * ShapeModelFinderTrainParam; the shape is an ellipse, a rectangle or a ring, chosen by ModelType.
 * The constructor clones the caller's parameters, reads the display's MIL ids, sets the slider
 * limits and draws the guide. Arrow commands move the guide by MoveStep or back to the image
 * centre, and SliderChanged resizes it. Apply copies the edits back before closing, while Close
 * discards them. Position is read from and written to the graphic in _trainGraphic, and a ring's
 * inner circle follows it.
 */
namespace MilUI
{
    using Actions;
    using Aurora.Api;
    using Aurora.Api.DataType;
    using Aurora.View;
    using Matrox.MatroxImagingLibrary;
    using MilCommon;
    using MilPattern;
    using System;
    using System.Windows;
    using System.Windows.Input;
    using VisionCommon;

    public class RingSettingViewModel : NotifyPropertyChangedBase
    {
        private Logger _logger = new Logger(typeof(RingSettingViewModel).Name);
        /// <summary>
        /// The clone being edited; _originalTrainParam is the caller's object and is written only
        /// by Apply.
        /// </summary>
        private ShapeModelFinderTrainParam _trainParam;
        private ShapeModelFinderTrainParam _originalTrainParam;
        private CameraDisplay _cameraDisplay;
        private MilGraphics _trainGraphics;
        /// <summary>
        /// Arrow step in pixels, starting at 10.
        /// </summary>
        private double _moveStep = 10;
        private MIL_ID _displayId = MIL.M_NULL;
        private MIL_ID _graphicContext = MIL.M_NULL;
        private MIL_ID _staticGraphicList = MIL.M_NULL;
        /// <summary>
        /// Label of the main guide: the outer circle for a ring. It is the only graphic whose
        /// origin GetCurrentPoint reads.
        /// </summary>
        private MIL_ID _trainGraphic = MIL.M_NULL;
        /// <summary>
        /// Set only for a ring, so any other shape leaves it at M_NULL, which SetCurrentPoint
        /// tests.
        /// </summary>
        private MIL_ID _innerGraphic = MIL.M_NULL;
        private Window _parentWindow;

        /// <summary>
        /// Reads the MIL ids before building MilGraphics on them, and creates the commands before
        /// the guide is drawn. Edits go to a clone, so Close leaves trainParam as it was.
        /// </summary>
        public RingSettingViewModel(ShapeModelFinderTrainParam trainParam, CameraDisplay cameraDisplay, Window parentWindow)
        {
            _originalTrainParam = trainParam;
            TrainParam = trainParam.Clone();
            _cameraDisplay = cameraDisplay;
            _displayId = _cameraDisplay.GetMilDisplayId();
            _graphicContext = _cameraDisplay.GetGraphicContextId();
            _staticGraphicList = _cameraDisplay.GetGraphicListId();
            _trainGraphics = new MilGraphics(_displayId, _staticGraphicList);
            _parentWindow = parentWindow;

            CMD_VisibleChanged = new DelegateCommand(VisibleChanged);
            CMD_ArrowClickCmd = new DelegateCommand(ArrowClickCmd);
            CMD_Apply = new DelegateCommand(Apply);
            CMD_Close = new DelegateCommand(Close);
            SetMaxValues();
            AddShapeGuide();
        }
        public ICommand CMD_VisibleChanged { get; }
        public ICommand CMD_ArrowClickCmd { get; }
        public ICommand CMD_Apply { get; }
        public ICommand CMD_Close { get; }
        public double MaxInnerRadius { get; set; }
        public double MaxOuterRadius { get; set; }
        public ShapeModelFinderTrainParam TrainParam
        {
            get => _trainParam;
            set => SetProperty(ref _trainParam, value);
        }
        public double MoveStep
        {
            get => _moveStep;
            set => SetProperty(ref _moveStep, value);
        }

        /// <summary>
        /// The inner limit is half the image width and the outer limit is half the height; an image
        /// of 1280 by 960 gives 640 and 480.
        /// </summary>
        private void SetMaxValues()
        {
            ImageSize imageSize = MilEnvironment.GetImageSize(_cameraDisplay.GetImage());
            MaxInnerRadius = imageSize.Width / 2;
            MaxOuterRadius = imageSize.Height / 2;
        }
        /// <summary>
        /// Draws one red guide centred on the image, chosen by ModelType. Its label is kept, so
        /// every later move and resize addresses the graphic registered by Add; a ring's inner
        /// circle keeps a label of its own.
        /// </summary>
        private void AddShapeGuide()
        {
            ImagePoint imageCenter = MilEnvironment.GetImageCenter(_cameraDisplay.GetImage());
            double width = TrainParam.Width;
            double height = TrainParam.Height;
            MIL.MgraColor(_graphicContext, MIL.M_COLOR_RED);
            switch (TrainParam.ModelType)
            {
                case eModelType.Ellipse:
                    MIL.MgraArc(_graphicContext, _staticGraphicList, imageCenter.X, imageCenter.Y, (width * 0.5), (height * 0.5), 0, 360);
                    break;
                case eModelType.Rectangle:
                    var rect = new ROI(imageCenter, width, height);
                    MIL.MgraRectAngle(_graphicContext, _staticGraphicList, rect.CenterX, rect.CenterY, rect.Width, rect.Height, 0, MIL.M_CENTER_AND_DIMENSION);
                    break;
                // Ring takes the trained inner and outer radii directly instead of width and
                // height: an inner circle, which the mouse cannot select, and an outer circle.
                case eModelType.Ring:
                    MIL.MgraArc(_graphicContext, _staticGraphicList, imageCenter.X, imageCenter.Y, TrainParam.InnerRadius, TrainParam.InnerRadius, 0, 360);
                    _trainGraphics.Add();
                    _trainGraphics.SetSelectable(false);
                    _innerGraphic = _trainGraphics.GetLastLabel();
                    MIL.MgraArc(_graphicContext, _staticGraphicList, imageCenter.X, imageCenter.Y, TrainParam.OuterRadius, TrainParam.OuterRadius, 0, 360);
                    break;
            }
            // Registers the last shape drawn (the ellipse, the rectangle or the ring's outer
            // circle) and locks its size and rotation, so it can only be resized through
            // SliderChanged.
            _trainGraphics.Add();
            _trainGraphics.SetResizable(false);
            _trainGraphics.SetRotatable(false);
            _trainGraphics.SetSpecificFeature(false);
            _trainGraphic = _trainGraphics.GetLastLabel();
        }

        /// <summary>
        /// Only hiding has an effect: it clears the guide, and becoming visible again does not
        /// redraw it.
        /// </summary>
        private void VisibleChanged(object obj)
        {
            bool visible = (bool)obj;
            if (!visible)
            {
                _trainGraphics.Clear();
            }
        }

        /// <summary>
        /// Center returns the guide to the image centre; any other direction is turned into a
        /// relative step.
        /// </summary>
        private void ArrowClickCmd(object obj)
        {
            eArrowDirection arrowDirection = (eArrowDirection)obj;
            if (arrowDirection == eArrowDirection.Center)
            {
                ImagePoint newPoint = MilEnvironment.GetImageCenter(_cameraDisplay.GetImage());
                SetCurrentPoint(newPoint);
            }
            else
            {
                RelMove(new ImagePoint(GetOffsetX(arrowDirection), GetOffsetY(arrowDirection)));
            }
        }
        /// <summary>
        /// Checks bit flags with Left first, so Left wins if both horizontal flags are set. With a
        /// step of 10, Left gives -10, Right gives +10 and any other value gives 0.
        /// </summary>
        private double GetOffsetX(eArrowDirection arrowDirection)
        {
            if ((arrowDirection & eArrowDirection.Left) != 0)
            {
                return MoveStep * -1;
            }
            else if ((arrowDirection & eArrowDirection.Right) != 0)
            {
                return MoveStep * 1;
            }
            else return 0;
        }
        /// <summary>
        /// Up subtracts MoveStep from Y and Down adds it, so a value carrying Right and Up with a
        /// step of 10 moves by (+10, -10).
        /// </summary>
        private double GetOffsetY(eArrowDirection arrowDirection)
        {
            if ((arrowDirection & eArrowDirection.Up) != 0)
            {
                return MoveStep * -1;
            }
            else if ((arrowDirection & eArrowDirection.Down) != 0)
            {
                return MoveStep * 1;
            }
            else return 0;
        }

        /// <summary>
        /// Adds the offset to the main guide's current origin. For example, an origin of (640, 480)
        /// and a Left step of 10 lead to (630, 480).
        /// </summary>
        private void RelMove(ImagePoint offset)
        {
            ImagePoint currentPoint = GetCurrentPoint();
            ImagePoint newPoint = currentPoint + offset as ImagePoint;
            SetCurrentPoint(newPoint);
        }
        /// <summary>
        /// Only the main guide is read. For a ring this is enough because SetCurrentPoint gives
        /// both circles the same origin.
        /// </summary>
        private ImagePoint GetCurrentPoint()
        {
            double x = 0, y = 0;
            MIL.MgraInquireList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_trainGraphic), MIL.M_DEFAULT, (int)CustomGraphicAttribute.OriginX, ref x);
            MIL.MgraInquireList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_trainGraphic), MIL.M_DEFAULT, (int)CustomGraphicAttribute.OriginY, ref y);
            return new ImagePoint(x, y);
        }
        private void SetCurrentPoint(ImagePoint dstPoint)
        {
            MIL.MgraControlList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_trainGraphic), MIL.M_DEFAULT, (int)CustomGraphicAttribute.OriginX, dstPoint.X);
            MIL.MgraControlList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_trainGraphic), MIL.M_DEFAULT, (int)CustomGraphicAttribute.OriginY, dstPoint.Y);
            // A ring's inner circle moves with the outer one.
            if (_innerGraphic != MIL.M_NULL)
            {
                MIL.MgraControlList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_innerGraphic), MIL.M_DEFAULT, (int)CustomGraphicAttribute.OriginX, dstPoint.X);
                MIL.MgraControlList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_innerGraphic), MIL.M_DEFAULT, (int)CustomGraphicAttribute.OriginY, dstPoint.Y);
            }
        }

        /// <summary>
        /// Ellipse halves its inputs into radii, e.g. 300 by 100 gives radii of 150 and 50.
        /// Rectangle uses them as full dimensions. Ring takes them as the radii of its inner and
        /// outer circles. A ModelType outside these cases changes nothing.
        /// </summary>
        public void SliderChanged(double width, double height)
        {
            switch (TrainParam.ModelType)
            {
                case eModelType.Ellipse:
                    MIL.MgraControlList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_trainGraphic), MIL.M_DEFAULT, (int)CustomGraphicAttribute.RadiusX, width * 0.5);
                    MIL.MgraControlList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_trainGraphic), MIL.M_DEFAULT, (int)CustomGraphicAttribute.RadiusY, height * 0.5);
                    break;
                case eModelType.Rectangle:
                    MIL.MgraControlList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_trainGraphic), MIL.M_DEFAULT, (int)CustomGraphicAttribute.DimensionX, width);
                    MIL.MgraControlList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_trainGraphic), MIL.M_DEFAULT, (int)CustomGraphicAttribute.DimensionY, height);
                    break;
                // The view passes the inner slider first, so width sets both axes of the inner
                // circle and height sets the outer one; for example, 50 and 120 give circles of
                // radius 50 and 120.
                case eModelType.Ring:
                    MIL.MgraControlList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_innerGraphic), MIL.M_DEFAULT, (int)CustomGraphicAttribute.RadiusX, width);
                    MIL.MgraControlList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_innerGraphic), MIL.M_DEFAULT, (int)CustomGraphicAttribute.RadiusY, width);
                    MIL.MgraControlList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_trainGraphic), MIL.M_DEFAULT, (int)CustomGraphicAttribute.RadiusX, height);
                    MIL.MgraControlList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_trainGraphic), MIL.M_DEFAULT, (int)CustomGraphicAttribute.RadiusY, height);
                    break;
            }
        }

        /// <summary>
        /// Copies the edited clone into the caller's parameter object, then closes in the same way
        /// as Close.
        /// </summary>
        private void Apply(object obj)
        {
            TrainParam.CopyTo(_originalTrainParam);
            CloseWindow(obj);
        }
        private void Close(object obj)
        {
            CloseWindow(obj);
        }
        /// <summary>
        /// Clears the guide before closing so that no red shapes stay on the shared camera display.
        /// The window is closed only if one was given.
        /// </summary>
        private void CloseWindow(object obj)
        {
            _trainGraphics.Clear();
            _parentWindow?.Close();
        }


    }
}
