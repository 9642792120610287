/*
 * Drives a guide drawn over a camera image while the user adjusts a shape-model training
 * parameter. The constructor clones the incoming parameter and takes the display, graphic context
 * and graphic list IDs from the CameraDisplay. It then draws the guide at the image centre and
 * remembers its graphic label. Arrow commands and slider changes move or resize that one labelled
 * graphic. Apply copies the edited clone back before closing, while Close does not; both clear the
 * guide first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using VisionCommon;
using MilCommon;
using MilPattern;

namespace MilUI
{
    public class SquareSettingViewModel : Aurora.View.NotifyPropertyChangedBase
    {
        public ICommand CMD_VisibleChanged { get; }

        public ICommand CMD_ArrowClickCmd { get; }

        public ICommand CMD_Apply { get; }

        public ICommand CMD_Close { get; }

        /// <summary>
        /// Half the shorter image side, set once in the constructor; a 1920 by 1080 image gives
        /// 540.
        /// </summary>
        public double MaxWidth { get; set; }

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

        private Aurora.Api.Logger _logger = new Aurora.Api.Logger(typeof(SquareSettingViewModel).Name);

        private ShapeModelFinderTrainParam _trainParam;

        /// <summary>
        /// The caller's object, written only by Apply; edits stay on the TrainParam clone, so Close
        /// leaves this untouched.
        /// </summary>
        private ShapeModelFinderTrainParam _originalTrainParam;

        private CameraDisplay _cameraDisplay;

        private MilGraphics _trainGraphics;

        private double _moveStep = 10.0;

        private Matrox.MatroxImagingLibrary.MIL_ID _displayId = Matrox.MatroxImagingLibrary.MIL.M_NULL;

        private Matrox.MatroxImagingLibrary.MIL_ID _graphicContext = Matrox.MatroxImagingLibrary.MIL.M_NULL;

        private Matrox.MatroxImagingLibrary.MIL_ID _staticGraphicList = Matrox.MatroxImagingLibrary.MIL.M_NULL;

        /// <summary>
        /// Label of the guide in _staticGraphicList; every position and size call addresses the
        /// guide through it.
        /// </summary>
        private Matrox.MatroxImagingLibrary.MIL_ID _trainGraphic = Matrox.MatroxImagingLibrary.MIL.M_NULL;

        private Window _parentWindow;

        public SquareSettingViewModel(ShapeModelFinderTrainParam trainParam, CameraDisplay cameraDisplay, Window parentWindow)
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

            // These run last because they use _cameraDisplay, _graphicContext, _staticGraphicList
            // and _trainGraphics assigned above.
            SetMaxValues();
            AddShapeGuide();
        }

        private void SetMaxValues()
        {
            var imageSize = _cameraDisplay.GetImage().GetImageSize();
            MaxWidth = Math.Min(imageSize.Width, imageSize.Height) / 2;
        }

        /// <summary>
        /// Draws a rectangle TrainParam.Width on each side, centred on the image, into the static
        /// list. It then registers the rectangle with _trainGraphics as neither resizable nor
        /// rotatable and stores the last label, so later moves and resizes target this guide.
        /// </summary>
        private void AddShapeGuide()
        {
            var center = _cameraDisplay.GetImage().GetImageCenter();
            double width = TrainParam.Width;
            Matrox.MatroxImagingLibrary.MIL.MgraColor(_graphicContext, 1090453504.0);
            Matrox.MatroxImagingLibrary.MIL.MgraRectAngle(_graphicContext, _staticGraphicList, center.X, center.Y, width, width, 0.0, Matrox.MatroxImagingLibrary.MIL.M_CENTER_AND_DIMENSION);

            _trainGraphics.Add();
            _trainGraphics.SetResizable(false);
            _trainGraphics.SetRotatable(false);
            _trainGraphics.SetSpecificFeature(false);
            _trainGraphic = _trainGraphics.GetLastLabel();
        }

        #region WindowCommand
        /// <summary>
        /// The argument is the boxed bool from the view's IsVisibleChanged; hiding clears the
        /// guide, and becoming visible again does not redraw it here.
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
        /// Center jumps the guide back to the image centre; any other direction moves it by
        /// MoveStep through RelMove.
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
        /// Tests bits with Left checked before Right; with MoveStep 10, a value holding Up and Left
        /// gives the offset (-10, -10).
        /// </summary>
        private double GetOffsetX(eArrowDirection arrowDirection)
        {
            if ((eArrowDirection.Left & arrowDirection) != 0)
                return MoveStep * -1;
            else if ((eArrowDirection.Right & arrowDirection) != 0)
                return MoveStep * 1;
            else return 0;
        }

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
        /// Reads the guide's current position back from the graphic list, adds the offset and
        /// writes the sum; (500, 300) plus (10, 0) becomes (510, 300).
        /// </summary>
        private void RelMove(ImagePoint offset)
        {
            ImagePoint currentPoint = GetCurrentPoint();
            ImagePoint dstPoint = (currentPoint + offset) as ImagePoint;

            SetCurrentPoint(dstPoint);
        }

        private ImagePoint GetCurrentPoint()
        {
            // Both start at 0.0 because they are passed by ref, which requires definite
            // assignment.
            double x = 0.0;
            double y = 0.0;
            Matrox.MatroxImagingLibrary.MIL.MgraInquireList(_staticGraphicList, Matrox.MatroxImagingLibrary.MIL.M_GRAPHIC_LABEL(_trainGraphic), Matrox.MatroxImagingLibrary.MIL.M_DEFAULT, Matrox.MatroxImagingLibrary.MIL.M_POSITION_X, ref x);
            Matrox.MatroxImagingLibrary.MIL.MgraInquireList(_staticGraphicList, Matrox.MatroxImagingLibrary.MIL.M_GRAPHIC_LABEL(_trainGraphic), Matrox.MatroxImagingLibrary.MIL.M_DEFAULT, Matrox.MatroxImagingLibrary.MIL.M_POSITION_Y, ref y);
            return new ImagePoint(x, y);
        }

        /// <summary>
        /// Writes X then Y on the labelled guide, placing it at an absolute image position.
        /// </summary>
        private void SetCurrentPoint(ImagePoint dstPoint)
        {
            Matrox.MatroxImagingLibrary.MIL.MgraControlList(_staticGraphicList, Matrox.MatroxImagingLibrary.MIL.M_GRAPHIC_LABEL(_trainGraphic), Matrox.MatroxImagingLibrary.MIL.M_DEFAULT, Matrox.MatroxImagingLibrary.MIL.M_POSITION_X, dstPoint.X);
            Matrox.MatroxImagingLibrary.MIL.MgraControlList(_staticGraphicList, Matrox.MatroxImagingLibrary.MIL.M_GRAPHIC_LABEL(_trainGraphic), Matrox.MatroxImagingLibrary.MIL.M_DEFAULT, Matrox.MatroxImagingLibrary.MIL.M_POSITION_Y, dstPoint.Y);
        }

        /// <summary>
        /// Writes the one slider value to both control types that WidthHeightSettingViewModel fills
        /// with width and height separately; only the drawn guide changes, not TrainParam.
        /// </summary>
        public void SliderChanged(double width)
        {
            Matrox.MatroxImagingLibrary.MIL.MgraControlList(_staticGraphicList, Matrox.MatroxImagingLibrary.MIL.M_GRAPHIC_LABEL(_trainGraphic), Matrox.MatroxImagingLibrary.MIL.M_DEFAULT,
                1212L, width);
            Matrox.MatroxImagingLibrary.MIL.MgraControlList(_staticGraphicList, Matrox.MatroxImagingLibrary.MIL.M_GRAPHIC_LABEL(_trainGraphic), Matrox.MatroxImagingLibrary.MIL.M_DEFAULT,
                1213L, width);
        }

        /// <summary>
        /// CopyTo writes the clone's values into the caller's original object, so the caller sees
        /// the edits after the window closes.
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
        /// Clears the guide before closing; with no parent window, only the clearing happens.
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
