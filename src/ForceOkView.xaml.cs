/*
 * Lets the user inspect a find image, re-run the pattern search and, when force-OK is enabled for
 * the FOV, place a red cross by hand as the force-OK point. The constructor builds its own camera
 * view, clones the given image into it, draws the starting cross and publishes a display-mode On
 * message that carries SetForceOkPoint as a callback. Move, rotate and centre buttons all go
 * through SetForceOkPoint, which checks image bounds, removes the previous cross by its label and
 * draws a new one. Apply and Cancel only set IsApply and close ParentWindow for the owner to read.
 * Dispose closes any open setting window, publishes the matching Off message and frees the cloned
 * image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using Aurora.Api.DataType;

using Matrox.MatroxImagingLibrary;

using VisionCommon;
using MilPattern;
using MilCommon;
using VisionCommonUI;

namespace MilUI
{
    /// <summary>
    /// ForceOkView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ForceOkView : UserControl, INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns false and raises nothing when Equals reports no change; otherwise stores the
        /// value and notifies using the caller's property name.
        /// </summary>
        protected bool SetProperty<S>(ref S storage, S value,
        [CallerMemberName] string? propertyName = null)
        {
            if (Equals(storage, value)) { return false; }
            storage = value;

            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public Window? ParentWindow { get; set; }

        #region Member Variable

        private FovInfo? _fovInfo;
        private PatternInfo? _patternInfo;

        /// <summary>
        /// This setter raises no PropertyChanged, unlike the other bound properties here.
        /// </summary>
        public PatternInfo? PatternInfo
        {
            get { return _patternInfo; }
            set { _patternInfo = value; }
        }

        /// <summary>
        /// At most one pattern setting window is open at a time; it is null when none is open and
        /// is reset in OnWindowClosed.
        /// </summary>
        protected Window? _PatternSettingWindow = null;

        private PatternAgentBase? _patternAgent;
        private CameraAgentBase? _CameraAgent;

        /// <summary>
        /// Becomes true only through Apply; the owner can read it after ParentWindow closes.
        /// </summary>
        public bool IsApply { get; set; } = false;

        private CameraView? _cameraView;
        private CameraDisplay? _cameraDisplay;

        private bool _isForceOkEnabled = true;

        public bool IsForceOkEnabled
        {
            get { return _isForceOkEnabled; }
            set { SetProperty(ref _isForceOkEnabled, value); }
        }

        /// <summary>
        /// Holds the cross centre in image pixels; SetForceOkPoint changes it only for points
        /// inside the image, and Find sets it from the first result.
        /// </summary>
        private ImagePoint _forceOkPoint = new ImagePoint();

        public ImagePoint ForceOkPoint
        {
            get { return _forceOkPoint; }
            set { SetProperty(ref _forceOkPoint, value); }
        }

        /// <summary>
        /// Holds the last result from the Find button, or null until Find is clicked.
        /// </summary>
        public PatternResult? NewFindResult { get; set; }

        private bool _isApplyButtonEnabled = false;

        public bool IsApplyButtonEnabled
        {
            get { return _isApplyButtonEnabled; }
            set
            {
                SetProperty(ref _isApplyButtonEnabled, value);
            }
        }

        #endregion

        private Aurora.Api.Logger _logger = new Aurora.Api.Logger("ForceOkView");

        /// <summary>
        /// _findImageId is this view's own clone of the find image; it is freed before each reload
        /// and in Dispose.
        /// </summary>
        private MIL_ID _displayId = MIL.M_NULL;
        private MIL_ID _findImageId = MIL.M_NULL;

        private MIL_ID _graphicContext = MIL.M_NULL;
        private MIL_ID _graphicList = MIL.M_NULL;

        /// <summary>
        /// Label of the last cross drawn, kept so that cross can be removed before the next one is
        /// drawn.
        /// </summary>
        private MIL_ID _trainOriginLabel = MIL.M_NULL;

        private MilGraphics? _milGraphics;

        const double ZOOM_STEP = 0.1;
        private MIL_ID COLOR_FORCE_OK_POINT = (MIL_ID)MIL.M_COLOR_RED;

        private int _crossLength = 100;

        /// <summary>
        /// The stored angle is reused whenever SetForceOkPoint is called without an angle.
        /// </summary>
        private Angle _forceOkAngle = Angle.CreateWithDegree(0.0);

        public ForceOkView(FovInfo fovInfo, PatternInfo patternInfo, object? findImage)
        {
            InitializeComponent();
            _fovInfo = fovInfo;
            PatternInfo = patternInfo;

            SetForceOkEnabled();
            SetCameraView();
            SetDisplay();
            SetCameraAgent();
            SetPatternAgent();
            // The image must be on the display before LoadTrainOrigin, because SetForceOkPoint
            // returns early when the display image is M_NULL; findImage must be a boxed MIL_ID,
            // since unboxing null throws.
            LoadFindlImageToDisplay((MIL_ID)findImage!);

            // When force-OK is disabled, no cross is drawn, no display-mode message is published,
            // and Apply stays disabled until a Find succeeds.
            if (_isForceOkEnabled)
            {
                LoadTrainOrigin();

                IsApplyButtonEnabled = true;

                SetDisplayMode();
            }

            DataContext = this;
        }

        private void SetForceOkEnabled()
        {
            // The field is written directly, so no PropertyChanged is raised; that is harmless
            // because DataContext is set only at the end of the constructor.
            _isForceOkEnabled = VisionRecipeManager.IsForceOkEnaled(_fovInfo!.ToSubSysInfo());
        }

        private void SetCameraView()
        {
            _cameraView = new CameraView(_fovInfo!, eDisplayType.ForceOk);
            gridCameraView.Children.Add(_cameraView);
            // The display is taken from the new view here; SetDisplay then reads its MIL ids, so
            // it must run after this method.
            _cameraDisplay = _cameraView.GetDisplay();
        }

        private void SetDisplay()
        {
            _displayId = _cameraDisplay!.GetMilDisplayId();
            _graphicContext = _cameraDisplay!.GetGraphicContextId();
            _graphicList = _cameraDisplay!.GetGraphicListId();
            _milGraphics = new MilGraphics(_displayId, _graphicList);
        }

        public ICameraDisplay GetDisplay()
        {
            return _cameraDisplay!;
        }

        private void SetCameraAgent()
        {
            _CameraAgent = CameraAgentManager.GetCameraAgent(_fovInfo!);
        }

        private void SetPatternAgent()
        {
            // A FovPatternInfo gets the agent for the FOV's subsystem; any other pattern gets the
            // agent for the camera id in the FOV recipe.
            if (PatternInfo is FovPatternInfo)
            {
                _patternAgent = FovPatternAgentManager.GetAgent(_fovInfo!.ToSubSysInfo());
            }
            else
            {
                _patternAgent = CamPatternAgentManager.GetAgent(VisionRecipeManager.GetFovRecipe(_fovInfo!).CamRecipe.CamId);
            }
        }

        public void Dispose()
        {
            _PatternSettingWindow?.Close();

            // The Off message goes out only under the same flag that sent the On message in the
            // constructor.
            if (_isForceOkEnabled)
            {
                ResetDisplayMode();
            }

            // Frees the clone made in LoadFindlImageToDisplay, or the buffer GrabSync last put
            // back.
            MIL.MbufFree(_findImageId);
            _cameraView?.Dispose();
        }

        private void LoadFindlImageToDisplay(MIL_ID findImage)
        {
            // The previous clone is freed before a new one is made, so repeated loads keep only
            // one buffer.
            MilEnvironment.FreeImage(_findImageId);
            _findImageId = MilEnvironment.CloneImage(findImage);
            _cameraView!.SetImage(_findImageId);
        }

        private void LoadTrainOrigin()
        {
            // For a trained pattern, the cross starts at the train origin, and _crossLength
            // becomes half the train ROI width, e.g. 200 gives 100, though SetForceOkPoint then
            // replaces it; otherwise the cross starts at the image centre.
            if (_isForceOkEnabled && _patternAgent!.IsTrainPattern(PatternInfo!))
            {
                ImageTrainParam trainParam = (_patternAgent!.GetTrainParam(PatternInfo!) as ImageTrainParam)!;
                _crossLength = (int)(trainParam.TrainRoi.Width * 0.5);
                ForceOkPoint = trainParam.TrainOrigin.Origin.Clone() as ImagePoint;
            }
            else
            {
                MIL_ID imageId = _cameraDisplay!.GetImage();
                ForceOkPoint = MilEnvironment.GetImageCenter(imageId);
            }

            SetForceOkPoint(ForceOkPoint);
        }

        private void SetDisplayMode()
        {
            ForceOkMode forceOkMode = new ForceOkMode();
            // The delegate lets the display mode move the cross through the same bounds check and
            // redraw as the buttons.
            forceOkMode.SetForceOkPoint = SetForceOkPoint;

            // The On and Off messages are paired by FOV name and event key.
            VisionEnv.AuroraEnv.EventPublisher.Publish(new Aurora.Api.EventMessage(_fovInfo!.FovName, DiplayModeEvent.On, new DisplayModeParam(eDisplayType.ForceOk, forceOkMode)));
        }

        private void ResetDisplayMode()
        {
            VisionEnv.AuroraEnv.EventPublisher.Publish(new Aurora.Api.EventMessage(_fovInfo!.FovName, DiplayModeEvent.Off, new DisplayModeParam(eDisplayType.ForceOk, null)));

        }

        private void ZoomMinus_Button_Click(object sender, RoutedEventArgs e)
        {
            _cameraDisplay!.SetRelativeImageZoom(-ZOOM_STEP);
        }

        private void FitImage_Button_Click(object sender, RoutedEventArgs e)
        {
            // Fits the view to the size of _findImageId, which after a Grab is whatever buffer
            // GrabSync returned.
            _cameraDisplay!.FitImage(MilEnvironment.GetImageSize(_findImageId));
        }

        private void ZoomPlus_Button_Click(object sender, RoutedEventArgs e)
        {
            _cameraDisplay!.SetRelativeImageZoom(ZOOM_STEP);
        }

        // Find 구역 설정 화면 표시함
        private void Edit_Button_Click(object sender, RoutedEventArgs e)
        {
            //Train 영역은 설정창에서 디스플레이에 Draw하지 않기때문에
            _cameraDisplay!.ClearAllGraphics();
            // Only a missing window triggers a reload and a new window; an existing one is
            // restored from minimised and repositioned without a reload.
            if (_PatternSettingWindow == null)
            {
                _patternAgent!.ReloadPattern(PatternInfo!);
                _PatternSettingWindow = PatternViewUtil.CreatePatternSettingWindow(_patternAgent!, _patternAgent!.GetMainPatternInfo(PatternInfo!), _cameraDisplay!, _fovInfo!);
                if (_PatternSettingWindow != null)
                {
                    (_PatternSettingWindow as IPatternSettingWindow)!.ResetPosition();

                    // The Closed handler clears the field, so the next Edit click builds a new
                    // window.
                    _PatternSettingWindow.Closed += OnWindowClosed;
                    _PatternSettingWindow.Show();
                }
            }
            else
            {
                if (_PatternSettingWindow.WindowState == WindowState.Minimized)
                {
                    _PatternSettingWindow.WindowState = WindowState.Normal;
                }
                (_PatternSettingWindow as IPatternSettingWindow)!.ResetPosition();
            }
        }

        //Pattern Setting 화면이 Find 구역 설정화면이 Close 될때
        private void OnWindowClosed(object? sender, EventArgs e)
        {
            // Removes measure graphics from the display and forgets the window so Edit can create
            // it again.
            _cameraDisplay!.ClearMeasureGraphics(eGraphicToClear.ALL);
            _PatternSettingWindow = null;
        }

        private void Grab_Button_Click(object sender, RoutedEventArgs e)
        {
            // A ref parameter of type object needs a boxed id, and whatever GrabSync stores back
            // is unboxed into _findImageId.
            object findImageId = _findImageId;
            _CameraAgent!.GrabSync(_cameraDisplay!, ref findImageId); //Find Image를 가져옴
            _findImageId = (MIL_ID)findImageId;
        }

        private void Find_Button_Click(object sender, RoutedEventArgs e)
        {
            PatternResult? findResult = _patternAgent!.Find(PatternInfo!, _cameraDisplay!.GetImage(), _cameraDisplay!);
            NewFindResult = findResult;

            // On OK, only ForceOkPoint changes, through the property, and the manual cross is
            // removed rather than redrawn; on failure, a force-OK view redraws the cross and any
            // other view disables Apply.
            if (findResult!.Status == eFoundStatus.OK)
            {
                if (findResult.Results != null)
                {
                    // The loop and break read only the first result; an empty list leaves
                    // ForceOkPoint unchanged.
                    foreach (BaseResult fixtureResult in findResult.Results)
                    {
                        ForceOkPoint = fixtureResult.ImagePosition;
                        break;
                    }
                }

                IsApplyButtonEnabled = true;

                _milGraphics!.Remove(_trainOriginLabel);
            }
            else
            {
                if (_isForceOkEnabled)
                {
                    // A zero offset redraws the cross at its current point with the stored angle.
                    Move(new ImagePoint(0, 0));
                }
                else
                {
                    IsApplyButtonEnabled = false;
                }
            }

            _cameraDisplay!.ClearMeasureGraphics(eGraphicToClear.ALL);
            _patternAgent!.Draw(PatternInfo!, findResult, _cameraDisplay!);
        }

        private void Apply_Button_Click(object sender, RoutedEventArgs e)
        {
            // Apply and Cancel only set IsApply and close the parent; the caller decides what to
            // do with the result.
            IsApply = true;
            ParentWindow?.Close();
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            IsApply = false;
            ParentWindow?.Close();
        }

        //Left Up
        private void Move_Left_Up_Button_Click(object sender, RoutedEventArgs e)
        {
            // The Up buttons subtract from Y; e.g. (100, 200) with step 5 moves to (95, 195).
            Move(new ImagePoint(GetMoveStep() * -1, GetMoveStep() * -1));
        }

        //Right Up
        private void Move_Right_Up_Button_Click(object sender, RoutedEventArgs e)
        {
            Move(new ImagePoint(GetMoveStep(), GetMoveStep() * -1));
        }

        //Up
        private void Move_Up_Button_Click(object sender, RoutedEventArgs e)
        {
            Move(new ImagePoint(0, GetMoveStep() * -1));
        }

        //Left
        private void Move_Left_Button_Click(object sender, RoutedEventArgs e)
        {
            Move(new ImagePoint(GetMoveStep() * -1, 0));
        }

        //Right
        private void Move_Right_Button_Click(object sender, RoutedEventArgs e)
        {
            Move(new ImagePoint(GetMoveStep(), 0));
        }

        //Left Down
        private void Move_Left_Down_Button_Click(object sender, RoutedEventArgs e)
        {
            Move(new ImagePoint(GetMoveStep() * -1, GetMoveStep()));
        }

        //Down
        private void Move_Down_Button_Click(object sender, RoutedEventArgs e)
        {
            Move(new ImagePoint(0, GetMoveStep()));
        }

        //Right Down
        private void Move_Right_Down_Button_Click(object sender, RoutedEventArgs e)
        {
            Move(new ImagePoint(GetMoveStep(), GetMoveStep()));
        }

        //Rotate Clock Wise
        private void Rotate_Clock_Wise_Button_Click(object sender, RoutedEventArgs e)
        {
            // The rotation step reuses the move-step value in degrees, and clockwise adds it, e.g.
            // 0° with step 5 becomes 5°.
            Rotate(_forceOkAngle + Angle.CreateWithDegree(GetMoveStep()));
        }

        //Rotate Counter-Clock Wise
        private void Rotate_Counter_Clock_Wise_Button_Click(object sender, RoutedEventArgs e)
        {
            Rotate(_forceOkAngle - Angle.CreateWithDegree(GetMoveStep()));
        }

        private double GetMoveStep()
        {
            return Convert.ToDouble(trainOriginMoveStep.Value);
        }

        //Cross 움직이기
        private void Move(ImagePoint moveOffset)
        {
            // If the sum falls outside the image, SetForceOkPoint ignores it and the cross and
            // ForceOkPoint stay where they were.
            ImagePoint newTrainOrigin = (ForceOkPoint + moveOffset) as ImagePoint;
            SetForceOkPoint(newTrainOrigin);
        }

        //Cross 회전하기
        private void Rotate(Angle newAngle)
        {
            SetForceOkPoint(ForceOkPoint, newAngle);
        }

        private void Center_Button_Click(object sender, RoutedEventArgs e)
        {
            //Cross 이미지 중심으로 이동
            ImagePoint imageCenter = MilEnvironment.GetImageCenter(_findImageId);
            // The new Angle passed here replaces the stored angle, along with the position.
            SetForceOkPoint(imageCenter, new Angle());
        }

        private void SetForceOkPoint(ImagePoint forceOkPoint, Angle? forceAngle = null)
        {
            MIL_ID imageId = _cameraDisplay!.GetImage();
            if (imageId == MIL.M_NULL) { return; }

            ImageSize imageSize = MilEnvironment.GetImageSize(imageId);
            // The cross length becomes the larger image side, e.g. 2448x2048 gives 2448.
            _crossLength = Math.Max(imageSize.Width, imageSize.Height);

            // An out-of-bounds point leaves the previous cross, point and angle unchanged.
            if (IsOutOfImageArea(forceOkPoint, imageSize))
            {
                return;
            }

            // The previous cross and all measure graphics are removed only when a cross label is
            // still present.
            if (_milGraphics!.HasGraphicLabel(_trainOriginLabel))
            {
                _milGraphics!.Remove(_trainOriginLabel);
                _cameraDisplay!.ClearMeasureGraphics(eGraphicToClear.ALL);
            }

            ForceOkPoint = forceOkPoint.Clone() as ImagePoint;

            Cross forceOkCross;

            // A null angle keeps the stored angle; a given angle is drawn and then becomes the
            // stored angle.
            if (forceAngle == null)
            {
                forceOkCross = new Cross(ForceOkPoint, _forceOkAngle, _crossLength);
            }
            else
            {
                forceOkCross = new Cross(ForceOkPoint, forceAngle, _crossLength);
                _forceOkAngle = forceAngle.Clone() as Angle;
            }

            //Mil Display에 Cross 표시하기
            DisplayDrawer.AddCross(_displayId, _graphicContext, _graphicList, COLOR_FORCE_OK_POINT, _milGraphics!, forceOkCross);
            //Train Origin 위치 Cross Label 읽어두기
            _trainOriginLabel = _milGraphics!.GetLastLabel();
        }

        private static bool IsOutOfImageArea(ImagePoint forceOkPoint, ImageSize imageSize)
        {
            // Valid coordinates run from 0 to size minus 1; with width 640, X = 639 is inside,
            // while 639.5 and -0.1 are outside.
            return forceOkPoint.X < 0 ||
                forceOkPoint.Y < 0 ||
                imageSize.Width - 1 < forceOkPoint.X ||
                imageSize.Height - 1 < forceOkPoint.Y;
        }
    }
}
