/*
 * Lets the user place and size a red cross-shaped guide, made of two centred rectangles, over the
 * camera image while editing a copy of a ShapeModelFinderTrainParam. The constructor clones the
 * caller's parameters, reads the display's MIL ids, sets the slider limits and draws both bars.
 * Arrow commands then move the bars together, SliderChanged resizes them, and Apply copies the
 * edited parameters back before closing. The bars are created at, and moved to, the same origin,
 * so the horizontal bar's origin alone stands for the cross's position.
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

    public class CrossSettingViewModel : NotifyPropertyChangedBase
    {
        private Logger _logger = new Logger(typeof(CrossSettingViewModel).Name);
        /// <summary>
        /// The working copy that the dialog edits, while _originalTrainParam keeps the caller's
        /// object, which only Apply writes to.
        /// </summary>
        private ShapeModelFinderTrainParam _trainParam;
        private ShapeModelFinderTrainParam _originalTrainParam;
        private CameraDisplay _cameraDisplay;
        private MilGraphics _trainGraphics;
        /// <summary>
        /// Pixels moved per arrow click; it is bound through MoveStep and starts at 10.
        /// </summary>
        private double _moveStep = 10;
        private MIL_ID _displayId = MIL.M_NULL;
        private MIL_ID _graphicContext = MIL.M_NULL;
        private MIL_ID _staticGraphicList = MIL.M_NULL;
        /// <summary>
        /// Labels of the two bars in the display's graphic list; they stay M_NULL until
        /// AddShapeGuide registers the bars.
        /// </summary>
        private MIL_ID _rectHorizontal = MIL.M_NULL;
        private MIL_ID _rectVertical = MIL.M_NULL;
        private Window _parentWindow;

        /// <summary>
        /// The graphic ids must be read before MilGraphics is built on them, and commands exist
        /// before the guide is drawn. The dialog edits a clone, so closing without Apply leaves
        /// trainParam unchanged.
        /// </summary>
        public CrossSettingViewModel(ShapeModelFinderTrainParam trainParam, CameraDisplay cameraDisplay, Window parentWindow)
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
        /// <summary>
        /// Set once by SetMaxValues and raise no change notification, so they act as fixed slider
        /// limits for the dialog's life.
        /// </summary>
        public double MaxWidth { get; set; }
        public double MaxHeight { get; set; }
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
        /// Each limit is half the image size, so a 1280 by 960 image gives a MaxWidth of 640 and a
        /// MaxHeight of 480.
        /// </summary>
        private void SetMaxValues()
        {
            ImageSize imageSize = MilEnvironment.GetImageSize(_cameraDisplay.GetImage());
            MaxWidth = imageSize.Width / 2;
            MaxHeight = imageSize.Height / 2;
        }
        /// <summary>
        /// Draws both bars centred on the image and registers each one right after drawing it, so
        /// GetLastLabel returns that bar's own label. Neither bar can be selected with the mouse.
        /// </summary>
        private void AddShapeGuide()
        {
            ImagePoint imageCenter = MilEnvironment.GetImageCenter(_cameraDisplay.GetImage());
            double width = TrainParam.Width;
            double height = TrainParam.Height;
            double horizontalThickness = TrainParam.HorizontalThickness;
            double verticalThickness = TrainParam.VerticalThickness;

            MIL.MgraColor(_graphicContext, MIL.M_COLOR_RED);
            // The horizontal bar is width long and verticalThickness tall.
            var horizontalRect = new ROI(imageCenter, width, verticalThickness);
            MIL.MgraRectAngle(_graphicContext, _staticGraphicList, horizontalRect.CenterX, horizontalRect.CenterY, horizontalRect.Width, horizontalRect.Height, 0, MIL.M_CENTER_AND_DIMENSION);
            _trainGraphics.Add();
            _trainGraphics.SetSelectable(false);
            _rectHorizontal = _trainGraphics.GetLastLabel();

            // The vertical bar is horizontalThickness wide and height tall, so the two bars cross
            // at the image centre.
            var verticalRect = new ROI(imageCenter, horizontalThickness, height);
            MIL.MgraRectAngle(_graphicContext, _staticGraphicList, verticalRect.CenterX, verticalRect.CenterY, verticalRect.Width, verticalRect.Height, 0, MIL.M_CENTER_AND_DIMENSION);
            _trainGraphics.Add();
            _trainGraphics.SetSelectable(false);
            _rectVertical = _trainGraphics.GetLastLabel();
        }
        /// <summary>
        /// Only hiding has an effect: it clears the guide, and showing the view again does not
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
        /// Center snaps the cross back to the image centre. Any other direction becomes a relative
        /// step built from its flags.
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
        /// Tests bit flags, so Left is checked before Right and wins if both are set. With MoveStep
        /// 10, Left gives -10 and a value without Left or Right gives 0.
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
        /// Up subtracts MoveStep from Y and Down adds it. A value carrying both Left and Down with
        /// a step of 10 yields an offset of (-10, +10), a diagonal move.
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
        private void RelMove(ImagePoint offset)
        {
            ImagePoint currentPoint = GetCurrentPoint();
            // The sum of the two points is cast to ImagePoint.
            ImagePoint newPoint = currentPoint + offset as ImagePoint;
            SetCurrentPoint(newPoint);
        }
        /// <summary>
        /// Reads only the horizontal bar's origin. This is enough because SetCurrentPoint always
        /// gives both bars the same origin.
        /// </summary>
        private ImagePoint GetCurrentPoint()
        {
            double x = 0, y = 0;
            MIL.MgraInquireList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_rectHorizontal), MIL.M_DEFAULT, (int)CustomGraphicAttribute.OriginX, ref x);
            MIL.MgraInquireList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_rectHorizontal), MIL.M_DEFAULT, (int)CustomGraphicAttribute.OriginY, ref y);
            return new ImagePoint(x, y);
        }
        /// <summary>
        /// Moves both bars to one absolute point so that the cross stays joined.
        /// </summary>
        private void SetCurrentPoint(ImagePoint dstPoint)
        {
            MIL.MgraControlList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_rectHorizontal), MIL.M_DEFAULT, (int)CustomGraphicAttribute.OriginX, dstPoint.X);
            MIL.MgraControlList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_rectHorizontal), MIL.M_DEFAULT, (int)CustomGraphicAttribute.OriginY, dstPoint.Y);

            MIL.MgraControlList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_rectVertical), MIL.M_DEFAULT, (int)CustomGraphicAttribute.OriginX, dstPoint.X);
            MIL.MgraControlList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_rectVertical), MIL.M_DEFAULT, (int)CustomGraphicAttribute.OriginY, dstPoint.Y);
        }
        /// <summary>
        /// The horizontal bar takes verticalThickness as its height and the vertical bar takes
        /// horizontalThickness as its width, matching AddShapeGuide.
        /// </summary>
        public void SliderChanged(double width, double height, double horizontalThickness, double verticalThickness)
        {
            MIL.MgraControlList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_rectHorizontal), MIL.M_DEFAULT, (int)CustomGraphicAttribute.DimensionX, width);
            MIL.MgraControlList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_rectHorizontal), MIL.M_DEFAULT, (int)CustomGraphicAttribute.DimensionY, verticalThickness);

            MIL.MgraControlList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_rectVertical), MIL.M_DEFAULT, (int)CustomGraphicAttribute.DimensionX, horizontalThickness);
            MIL.MgraControlList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_rectVertical), MIL.M_DEFAULT, (int)CustomGraphicAttribute.DimensionY, height);
        }
        /// <summary>
        /// Writes the edited copy into the caller's parameter object, then closes exactly as Close
        /// does.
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
        /// Clears the guide first so that no red shapes stay on the shared camera display. The
        /// window is closed only if one was given.
        /// </summary>
        private void CloseWindow(object obj)
        {
            _trainGraphics.Clear();
            _parentWindow?.Close();
        }




    }
}
