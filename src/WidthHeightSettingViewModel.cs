/*
 * Drives a circle or rectangle guide over a camera image while the user edits a shape-model
 * training parameter's width and height. The constructor clones the parameter and takes the
 * display, graphic context and graphic list IDs from the CameraDisplay. It draws a guide at the
 * image centre whose shape follows TrainParam.ModelType and keeps its graphic label. Arrow
 * commands move that labelled graphic, and slider changes resize it by model type. Apply copies
 * the clone back before closing, whereas Close does not; both clear the guide first.
 */
using MilCommon;
using MilPattern;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using VisionCommon;

namespace MilUI
{
    public class WidthHeightSettingViewModel : Aurora.View.NotifyPropertyChangedBase
    {
        public ICommand CMD_VisibleChanged { get; }

        public ICommand CMD_ArrowClickCmd { get; }

        public ICommand CMD_Apply { get; }

        public ICommand CMD_Close { get; }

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

        private Aurora.Api.Logger _logger = new Aurora.Api.Logger(typeof(WidthHeightSettingViewModel).Name);

        private ShapeModelFinderTrainParam _trainParam;

        private ShapeModelFinderTrainParam _originalTrainParam;

        private CameraDisplay _cameraDisplay;

        private MilGraphics _trainGraphics;

        private double _moveStep = 10.0;

        private Matrox.MatroxImagingLibrary.MIL_ID _displayId = Matrox.MatroxImagingLibrary.MIL.M_NULL;

        private Matrox.MatroxImagingLibrary.MIL_ID _graphicContext = Matrox.MatroxImagingLibrary.MIL.M_NULL;

        private Matrox.MatroxImagingLibrary.MIL_ID _staticGraphicList = Matrox.MatroxImagingLibrary.MIL.M_NULL;

        /// <summary>
        /// Label of the guide in _staticGraphicList; moves and resizes reach the guide only through
        /// it.
        /// </summary>
        private Matrox.MatroxImagingLibrary.MIL_ID _trainGraphic = Matrox.MatroxImagingLibrary.MIL.M_NULL;

        private Window _parentWindow;

        public WidthHeightSettingViewModel(ShapeModelFinderTrainParam trainParam, CameraDisplay cameraDisplay, Window parentWindow)
        {
            _originalTrainParam = trainParam;
            TrainParam = trainParam.Clone();

            _cameraDisplay = cameraDisplay;
            _displayId = _cameraDisplay.GetMilDisplayId();
            _graphicContext = _cameraDisplay.GetGraphicContextId();
            _staticGraphicList = _cameraDisplay.GetGraphicListId();

            _trainGraphics = new MilGraphics(_displayId, _staticGraphicList);

            _parentWindow = parentWindow;

            CMD_VisibleChanged = new Aurora.View.DelegateCommand(VisibleChanged);
            CMD_ArrowClickCmd = new Aurora.View.DelegateCommand(ArrowClickCmd);
            CMD_Apply = new Aurora.View.DelegateCommand(Apply);
            CMD_Close = new Aurora.View.DelegateCommand(Close);
            
            // Called last because both use the display and graphics fields assigned above.
            SetMaxValues();
            AddShapeGuide();
        }

        /// <summary>
        /// Each maximum is half the matching image side; a 1920 by 1080 image gives MaxWidth 960
        /// and MaxHeight 540.
        /// </summary>
        private void SetMaxValues()
        {
            var imageSize = _cameraDisplay.GetImage().GetImageSize();
            MaxWidth = imageSize.Width / 2;
            MaxHeight = imageSize.Height / 2;
        }

        /// <summary>
        /// Draws the guide for the current model type, then registers it with _trainGraphics as
        /// neither resizable nor rotatable, keeping the last label so later calls target it.
        /// </summary>
        private void AddShapeGuide()
        {
            var center = _cameraDisplay.GetImage().GetImageCenter();
            double width = TrainParam.Width;
            double height = TrainParam.Height;
            Matrox.MatroxImagingLibrary.MIL.MgraColor(_graphicContext, 1090453504.0);

            switch (TrainParam.ModelType)
            {
                case eModelType.CIRCLE:
                    // An ellipse over the full 0 to 360 degree range with radii half the width and
                    // height; width 100 and height 60 give radii 50 and 30.
                    Matrox.MatroxImagingLibrary.MIL.MgraArc(_graphicContext, _staticGraphicList, center.X, center.Y, width * 0.5, height * 0.5, 0.0, 360.0);
                    break;

                case eModelType.SQUARE:
                    // The ROI supplies centre and size for a rectangle drawn by centre and
                    // dimension, so it sits centred on the image.
                    var roi = new ROI(center, width, height);
                    Matrox.MatroxImagingLibrary.MIL.MgraRectAngle(_graphicContext, _staticGraphicList, roi.CenterX, roi.CenterY, roi.Width, roi.Height, 0.0, Matrox.MatroxImagingLibrary.MIL.M_CENTER_AND_DIMENSION);
                    break;

                // Other model types draw nothing here.
                default:
                    break;
            }

            _trainGraphics.Add();
            _trainGraphics.SetResizable(false);
            _trainGraphics.SetRotatable(false);
            _trainGraphics.SetSpecificFeature(false);
            _trainGraphic = _trainGraphics.GetLastLabel();
        }

        #region WindowCommand
        /// <summary>
        /// Receives the boxed bool from the view's IsVisibleChanged; only hiding acts, clearing the
        /// guide.
        /// </summary>
        private void VisibleChanged(object obj)
        {
            bool isVisible = (bool)obj;
            if (!isVisible)
            {
                _trainGraphics.Clear();
            }
        }

        /// <summary>
        /// Center puts the guide back at the image centre; other directions move it by MoveStep via
        /// RelMove.
        /// </summary>
        private void ArrowClickCmd(object obj)
        {
            eArrowDirection arrowDirection = (eArrowDirection)obj;

            if (arrowDirection == eArrowDirection.Center)
            {
                var centerPoint = _cameraDisplay.GetImage().GetImageCenter();
                SetCurrentPoint(centerPoint);
            }
            else
            {
                RelMove(new ImagePoint(GetOffsetX(arrowDirection), GetOffsetY(arrowDirection)));
            }
        }

        /// <summary>
        /// Bit tests with Left checked before Right; with MoveStep 10, Left gives -10, Right gives
        /// 10 and neither gives 0.
        /// </summary>
        private double GetOffsetX(eArrowDirection arrowDirection)
        {
            if ((eArrowDirection.Left & arrowDirection) != 0)
                return MoveStep * -1;
            else if ((eArrowDirection.Right & arrowDirection) != 0)
                return MoveStep * 1;
            else return 0;
        }

        /// <summary>
        /// Up yields a negative offset, so y grows downward in these image coordinates; Up is
        /// checked before Down.
        /// </summary>
        private double GetOffsetY(eArrowDirection arrowDirection)
        {
            if ((eArrowDirection.Up & arrowDirection) != 0)
                return MoveStep * -1;
            else if ((eArrowDirection.Down & arrowDirection) != 0)
                return MoveStep * 1;
            else return 0;
        }
        #endregion

        /// <summary>
        /// Reads the guide's position back from the graphic list, adds the offset and writes the
        /// sum; (500, 300) with offset (0, -10) becomes (500, 290).
        /// </summary>
        private void RelMove(ImagePoint offset)
        {
            ImagePoint currentPoint = GetCurrentPoint();
            ImagePoint dstPoint = (currentPoint + offset) as ImagePoint;

            SetCurrentPoint(dstPoint);
        }

        private ImagePoint GetCurrentPoint()
        {
            double x = 0.0;
            double y = 0.0;
            Matrox.MatroxImagingLibrary.MIL.MgraInquireList(_staticGraphicList, Matrox.MatroxImagingLibrary.MIL.M_GRAPHIC_LABEL(_trainGraphic), Matrox.MatroxImagingLibrary.MIL.M_DEFAULT, Matrox.MatroxImagingLibrary.MIL.M_POSITION_X, ref x);
            Matrox.MatroxImagingLibrary.MIL.MgraInquireList(_staticGraphicList, Matrox.MatroxImagingLibrary.MIL.M_GRAPHIC_LABEL(_trainGraphic), Matrox.MatroxImagingLibrary.MIL.M_DEFAULT, Matrox.MatroxImagingLibrary.MIL.M_POSITION_Y, ref y);
            return new ImagePoint(x, y);
        }

        /// <summary>
        /// Sets an absolute position, X then Y, on the labelled guide.
        /// </summary>
        private void SetCurrentPoint(ImagePoint dstPoint)
        {
            Matrox.MatroxImagingLibrary.MIL.MgraControlList(_staticGraphicList, Matrox.MatroxImagingLibrary.MIL.M_GRAPHIC_LABEL(_trainGraphic), Matrox.MatroxImagingLibrary.MIL.M_DEFAULT, Matrox.MatroxImagingLibrary.MIL.M_POSITION_X, dstPoint.X);
            Matrox.MatroxImagingLibrary.MIL.MgraControlList(_staticGraphicList, Matrox.MatroxImagingLibrary.MIL.M_GRAPHIC_LABEL(_trainGraphic), Matrox.MatroxImagingLibrary.MIL.M_DEFAULT, Matrox.MatroxImagingLibrary.MIL.M_POSITION_Y, dstPoint.Y);
        }

        /// <summary>
        /// Branches on the same TrainParam.ModelType as AddShapeGuide, so the resize matches the
        /// drawn shape; only the displayed graphic changes, not TrainParam.
        /// </summary>
        public void SliderChanged(double width, double height)
        {
            switch (TrainParam.ModelType)
            {
                case eModelType.CIRCLE:
                    // A circle guide takes radii, so the slider diameters are halved; width 80
                    // sets RadiusX to 40.
                    Matrox.MatroxImagingLibrary.MIL.MgraControlList(_staticGraphicList, Matrox.MatroxImagingLibrary.MIL.M_GRAPHIC_LABEL(_trainGraphic), Matrox.MatroxImagingLibrary.MIL.M_DEFAULT,
                      (int)Actions.CustomGraphicAttribute.RadiusX, width * 0.5);

                    Matrox.MatroxImagingLibrary.MIL.MgraControlList(_staticGraphicList, Matrox.MatroxImagingLibrary.MIL.M_GRAPHIC_LABEL(_trainGraphic), Matrox.MatroxImagingLibrary.MIL.M_DEFAULT,
                        (int)Actions.CustomGraphicAttribute.RadiusY, height * 0.5);
                    break;

                case eModelType.SQUARE:
                    // A rectangle guide takes the slider values unhalved, width through one
                    // control type and height through the other.
                    Matrox.MatroxImagingLibrary.MIL.MgraControlList(_staticGraphicList, Matrox.MatroxImagingLibrary.MIL.M_GRAPHIC_LABEL(_trainGraphic), Matrox.MatroxImagingLibrary.MIL.M_DEFAULT,
                       1212L, width);
                    Matrox.MatroxImagingLibrary.MIL.MgraControlList(_staticGraphicList, Matrox.MatroxImagingLibrary.MIL.M_GRAPHIC_LABEL(_trainGraphic), Matrox.MatroxImagingLibrary.MIL.M_DEFAULT,
                        1213L, height);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// CopyTo writes the clone into the caller's object, making the edits visible to the caller
        /// after closing.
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
        /// Clears the guide first; with a null parent window, only the clearing happens.
        /// </summary>
        private void CloseWindow(object obj)
        {
            _trainGraphics.Clear();

            if (_parentWindow != null)
            {
                _parentWindow.Close();
            }
        }
    }
}
