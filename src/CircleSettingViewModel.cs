/*
 * Edits a copy of a shape-model train parameter through a circle drawn on the camera display. The
 * constructor clones the parameter, takes the display, graphic context and graphic list IDs from
 * the CameraDisplay, draws a circle of the current radius at the image center, and adds a graphic
 * through MilGraphics whose label every later move and resize addresses. Arrow commands read that
 * graphic's position, add a MoveStep offset and write it back, while SliderChanged writes both
 * radii. Apply copies the edited clone onto the caller's object before closing, and Close discards
 * it; both clear the train graphics and close the parent window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Aurora.Api;
using Aurora.View;
using Matrox.MatroxImagingLibrary;
using MilPattern;
using MilCommon;
using VisionCommon;

namespace MilUI
{
    /// <summary>
    /// Circle Setting Window의 ViewModel
    /// </summary>
    public class CircleSettingViewModel : NotifyPropertyChangedBase
    {
        //Logger
        private Logger _logger = new Logger(typeof(CircleSettingViewModel).Name);

        //TrainParam
        private ShapeModelFinderTrainParam _trainParam;
        /// <summary>
        /// The caller's object. It is changed only by Apply through CopyTo, so closing without
        /// Apply leaves it as it was.
        /// </summary>
        private ShapeModelFinderTrainParam _originalTrainParam;

        //Display
        private CameraDisplay _cameraDisplay;
        MilGraphics _trainGraphics;
        MIL_ID _displayId = MIL.M_NULL;
        MIL_ID _graphicContext = MIL.M_NULL;
        MIL_ID _staticGraphicList = MIL.M_NULL;
        /// <summary>
        /// Label of the graphic added in AddShapeGuide. GetCurrentPoint, SetCurrentPoint and
        /// SliderChanged all address the graphic through M_GRAPHIC_LABEL of this value, so it must
        /// be set before any command runs.
        /// </summary>
        MIL_ID _trainGraphic = MIL.M_NULL;

        //Window
        private Window _parentWindow;
        /// <summary>
        /// Distance in image pixels for one arrow click; it starts at 10 and is bound through
        /// MoveStep.
        /// </summary>
        private double _moveStep = 10;

        //properties
        public ICommand CMD_VisibleChanged { get; }
        public ICommand CMD_ArrowClickCmd { get; }
        public ICommand CMD_Apply { get; }
        public ICommand CMD_Close { get; }
        /// <summary>
        /// A plain auto-property without change notification, set once by SetMaxValues in the
        /// constructor.
        /// </summary>
        public double MaxRadius { get; set; }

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

        public CircleSettingViewModel(ShapeModelFinderTrainParam trainParam, CameraDisplay cameraDisplay, Window parentWindow)
        {
            //Model, Display, Window
            _originalTrainParam = trainParam;
            // Edits go to this clone so the original stays unchanged until Apply.
            TrainParam = trainParam.Clone();
            _cameraDisplay = cameraDisplay;
            _displayId = _cameraDisplay.GetMilDisplayId();
            _graphicContext = _cameraDisplay.GetGraphicContextId();
            _staticGraphicList = _cameraDisplay.GetGraphicListId();
            // MilGraphics works on the same display and graphic list that the guide arc is drawn
            // into, so both end up in one list.
            _trainGraphics = new MilGraphics(_displayId, _staticGraphicList);
            _parentWindow = parentWindow;

            //Command
            CMD_VisibleChanged = new DelegateCommand(VisibleChanged);
            CMD_ArrowClickCmd = new DelegateCommand(ArrowClickCmd);
            CMD_Apply = new DelegateCommand(Apply);
            CMD_Close = new DelegateCommand(Close);

            //Init
            SetMaxValues();
            // AddShapeGuide sets _trainGraphic, which every arrow and slider command depends on,
            // so it has to run here before the view can send commands.
            AddShapeGuide();
        }

        /// <summary>
        /// 각 수치별 최대값 설정
        /// </summary>
        private void SetMaxValues()
        {
            Aurora.Api.DataType.ImageSize imageSize = MilEnvironment.GetImageSize(_cameraDisplay.GetImage());
            // The largest radius that fits inside the image is half its shorter side; for a 1280 x
            // 960 image this gives 480.
            MaxRadius = Math.Min(imageSize.Width, imageSize.Height) / 2;
        }


        /// <summary>
        /// 조정할 Circle 표시
        /// </summary>
        private void AddShapeGuide()
        {
            ImagePoint imageCenter = MilEnvironment.GetImageCenter(_cameraDisplay.GetImage());
            double radius = TrainParam.Radius;
            MIL.MgraColor(_graphicContext, 1090453504);
            // The arc is centered on the image and uses the radius already held in TrainParam, so
            // the guide matches the loaded value.
            MIL.MgraArc(_graphicContext, _staticGraphicList, imageCenter.X, imageCenter.Y, radius, radius, 0, 360);

            _trainGraphics.Add();
            _trainGraphics.SetResizable(false);
            _trainGraphics.SetRotatable(false);
            _trainGraphics.SetSpecificFeature(false);
            // The label is taken from the last added graphic right after Add, so nothing else may
            // be added to the list between these calls.
            _trainGraphic = _trainGraphics.GetLastLabel();
        }

        private void VisibleChanged(object obj)
        {
            // The command parameter is unboxed to bool, so anything else throws
            // InvalidCastException; only hiding clears graphics, and showing again does not redraw
            // them.
            bool isVisible = (bool)obj;
            if (!isVisible)
            {
                _trainGraphics.Clear();
            }
        }

        private void ArrowClickCmd(object obj)
        {
            eArrowDirection direction = (eArrowDirection)obj;

            // Center snaps the graphic to the image center as an absolute position; every other
            // direction becomes a relative move.
            if (direction == eArrowDirection.Center)
            {
                ImagePoint centerPoint = MilEnvironment.GetImageCenter(_cameraDisplay.GetImage());
                SetCurrentPoint(centerPoint);
            }
            else
            {
                RelMove(new ImagePoint(GetOffsetX(direction), GetOffsetY(direction)));
            }
        }
        private double GetOffsetX(eArrowDirection arrowDirection)
        {
            // Directions are tested as bit flags, so a combined value such as LeftUp yields both
            // an X and a Y offset; Left is checked first and wins if both Left and Right bits are
            // set.
            if (((int)arrowDirection & (int)eArrowDirection.Left) != 0)
            {
                return MoveStep * -1;
            }
            else if (((int)arrowDirection & (int)eArrowDirection.Right) != 0)
            {
                return MoveStep * 1;
            }

            return 0;
        }
        private double GetOffsetY(eArrowDirection arrowDirection)
        {
            // Image Y grows downward, so Up is negative. With MoveStep 10, LeftUp moves by (-10,
            // -10).
            if (((int)arrowDirection & (int)eArrowDirection.Up) != 0)
            {
                return MoveStep * -1;
            }
            else if (((int)arrowDirection & (int)eArrowDirection.Down) != 0)
            {
                return MoveStep * 1;
            }

            return 0;
        }

        /// <summary>
        /// Relative move from the current position: with the graphic at (100, 100), Right and
        /// MoveStep 10 give (110, 100).
        /// </summary>
        private void RelMove(ImagePoint offset)
        {
            ImagePoint imagePoint = GetCurrentPoint();
            ImagePoint targetPoint = (imagePoint + offset) as ImagePoint;
            SetCurrentPoint(targetPoint);
        }

        private ImagePoint GetCurrentPoint()
        {
            double xPos = 0, yPos = 0;
            // The two attribute codes here are the same ones SetCurrentPoint writes, so the two
            // methods must keep them in step.
            MIL.MgraInquireList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_trainGraphic), MIL.M_DEFAULT, 13312, ref xPos);
            MIL.MgraInquireList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_trainGraphic), MIL.M_DEFAULT, 17408, ref yPos);
            return new ImagePoint(xPos, yPos);
        }

        private void SetCurrentPoint(ImagePoint dstPoint)
        {
            MIL.MgraControlList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_trainGraphic), MIL.M_DEFAULT, 13312, dstPoint.X);
            MIL.MgraControlList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_trainGraphic), MIL.M_DEFAULT, 17408, dstPoint.Y);
        }

        public void SliderChanged(double radius)
        {
            // The slider value goes to both RadiusX and RadiusY, so the graphic stays a circle.
            MIL.MgraControlList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_trainGraphic), MIL.M_DEFAULT, (int)Actions.CustomGraphicAttribute.RadiusX, radius);
            MIL.MgraControlList(_staticGraphicList, MIL.M_GRAPHIC_LABEL(_trainGraphic), MIL.M_DEFAULT, (int)Actions.CustomGraphicAttribute.RadiusY, radius);
        }

        private void Apply(object obj)
        {
            // CopyTo writes the clone's values into the object the caller passed in, which is how
            // the edit reaches the caller.
            TrainParam.CopyTo(_originalTrainParam);
            CloseWindow(obj);
        }

        private void Close(object obj)
        {
            CloseWindow(obj);
        }

        /// <summary>
        /// Shared by Apply and Close; the command parameter is not used, and the parent window is
        /// closed only if one was given.
        /// </summary>
        private void CloseWindow(object obj)
        {
            _trainGraphics.Clear();
            _parentWindow?.Close();
        }
    }
}
