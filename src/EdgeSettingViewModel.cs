/*
 * Drives the settings panel for one edge-finder pattern. At construction it reads from the agent
 * whether the pattern exists, its run parameters and its fixture list, and then serves the view's
 * commands. Create registers and saves the pattern, Save pushes RunParam to the agent and stores
 * it, and FindPattern runs the agent on the displayed image and draws the result. The camera
 * display is the shared surface: a find ROI drawn on it is copied into RunParam, and hiding the
 * view or cancelling clears its find graphics.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;

using Aurora.View;
using MilPattern;
using VisionCommon;
using MilCommon;
using System.Windows;
using Matrox.MatroxImagingLibrary;
using Aurora.Api.DataType;
using VisionCommonUI;
using VisionCommonUI.Resources;
using VisionInspector;

namespace MilUI
{
    /// <summary>
    /// EdgeSettingViewModel
    /// </summary>
    public class EdgeSettingViewModel : NotifyPropertyChangedBase
    {
        #region 멤버 변수
        private Aurora.Api.Logger _logger = new Aurora.Api.Logger("EdgeSettingVM");

        private bool _isPatternRegistered = false;
        private PatternInfo _patternInfo;
        private EdgeFinderRunParam _runParam;
        private IEnumerable<int> _fixturePatterns;
        // 필요한 멤버들
        private PatternAgentBase _patternAgent;
        private CameraDisplay _cameraDisplay;
        private FovInfo _fovInfo;
        private Window _window = null;
        #endregion

        #region Command
        public ICommand CMD_VisibleChanged { get; }
        public ICommand CMD_Create { get; }
        public ICommand CMD_Save { get; }
        public ICommand CMD_Cancel { get; }
        public ICommand CMD_Delete { get; }
        public ICommand CMD_SetLight { get; }
        public ICommand CMD_SetFindROI { get; }
        public ICommand CMD_FindPattern { get; }
        #endregion

        #region property
        public bool IsSubPattern { get; set; }
        /// <summary>
        /// 패턴이 등록되어 있는지 유무
        /// </summary>
        public bool IsPatternRegistered
        {
            get => _isPatternRegistered;
            set => SetProperty(ref _isPatternRegistered, value);
        }
        /// <summary>
        /// 등록하려는 Edge정보
        /// </summary>
        public PatternInfo PatternInfo
        {
            get => _patternInfo;
            set => SetProperty(ref _patternInfo, value);
        }
        /// <summary>
        /// 등록하려는 EdgeFinderRunParam
        /// </summary>
        public EdgeFinderRunParam RunParam
        {
            get => _runParam;
            set => SetProperty(ref _runParam, value);
        }
        public IEnumerable<int> FixturePatterns
        {
            get => _fixturePatterns;
            set => SetProperty(ref _fixturePatterns, value);
        }
        /// <summary>
        /// Lists every eMilEdgeThresholdMode value, giving the view a fixed set of choices for the
        /// threshold mode.
        /// </summary>
        public IEnumerable<eMilEdgeThresholdMode> ThresholdModeItems { get; } = Enum.GetValues(typeof(eMilEdgeThresholdMode)).Cast<eMilEdgeThresholdMode>();      
        #endregion

        #region 생성자 / 소멸자
        public EdgeSettingViewModel(PatternAgentBase patternAgent, PatternInfo patternInfo, ICameraDisplay cameraDisplay, FovInfo fovInfo)
        {
            this._patternAgent = patternAgent;
            this._patternInfo = patternInfo;
            // Cast with as, so a display that is not a CameraDisplay leaves this null; of the
            // methods here only FindPattern checks for that.
            this._cameraDisplay = cameraDisplay as CameraDisplay;
            this._fovInfo = fovInfo;

            // Computed once from the pattern index at construction and never updated by this
            // class.
            IsSubPattern = PatternConstants.IsSubPattern(_patternInfo.GetPatternIndex());

            // 커맨드
            CMD_VisibleChanged = new DelegateCommand(VisibleChanged);
            CMD_Create = new DelegateCommand(Create);
            CMD_Save = new DelegateCommand(Save);
            CMD_Cancel = new DelegateCommand(Cancel);
            CMD_Delete = new DelegateCommand(Delete);
            CMD_SetLight = new DelegateCommand(SetLight);
            CMD_SetFindROI = new DelegateCommand(SetFindROI);
            CMD_FindPattern = new DelegateCommand(FindPattern);

            // Loads the registration flag, run parameters and fixture list from the agent so the
            // view opens showing the stored state.
            InitRegistered();
            InitRunParam();
            InitFixturePatterns();
        }
        #endregion


        #region 초기화 메서드
        /// <summary>
        /// 패턴 등록 여부 초기화
        /// </summary>
        public void InitRegistered()
        {
            IsPatternRegistered = _patternAgent.IsPatternExist(_patternInfo.GetPatternIndex());
        }
        /// <summary>
        /// RunParam 초기데이터 생성
        /// </summary>
        public void InitRunParam()
        {
            // An existing pattern supplies its stored parameters, and the as-cast yields null if
            // the agent returns another run-param type; otherwise a fresh EdgeFinderRunParam with
            // its own defaults is edited until saved.
            if (_patternAgent.IsPatternExist(_patternInfo.GetPatternIndex()) == true)
            {
                RunParam = _patternAgent.GetRunParam(_patternInfo) as EdgeFinderRunParam;
            }
            else
            {
                RunParam = new EdgeFinderRunParam();
            }
        }
        /// <summary>
        /// Fixture 패턴 목록 초기화
        /// </summary>
        public void InitFixturePatterns()
        {
            // The agent decides which pattern indexes in this pattern's FOV can serve as fixtures;
            // the list is only read here.
            FixturePatterns = _patternAgent.GetFixturePatternIndexListForFov(_patternInfo);
        }
        #endregion


        #region 커맨드 호출 함수
        /// <summary>
        /// View의 Visible속성이 변경될 때 호출 되는 함수
        /// </summary>
        /// <param name="obj"></param>
        private void VisibleChanged(object obj)
        {
            // The view passes DependencyPropertyChangedEventArgs.NewValue, which for
            // IsVisibleChanged is a boxed bool, so the unboxing cast holds.
            bool isVisible = (bool)obj;
            // IsVisible이 false일 때만 창을 닫음
            if (isVisible == false)
            {
                ClosingWindow();
            }

        }
        private void Create(object obj)
        {
            // Registration happens only once, because an existing pattern makes this a no-op. With
            // the && short-circuit, Save runs only after Create succeeds, and IsPatternRegistered
            // becomes true only when both return FUNC_OK.
            if(_patternAgent.IsPatternExist(_patternInfo.GetPatternIndex()) == false)
            {
                if(_patternAgent.Create(_patternInfo) == ErrorCodes.FUNC_OK && _patternAgent.Save(_patternInfo) == ErrorCodes.FUNC_OK)
                {
                    IsPatternRegistered = true; 
                    MessageBoxUtil.ShowMessageBoxOk(StrTokens.MSG_O_RegisterCompleted);
                }
            }
        }

        private void Save(object obj)
        {
            // A ROI drawn on the display replaces the one already in RunParam; a clone is stored
            // rather than the display's own object.
            if (_cameraDisplay.HasFindRoi() == true)
            {
                RunParam.SetFindROI(_cameraDisplay.GetFindRoi().Clone() as ROI);
            }
            // SetRunParam is evaluated first and its result kept, so Save still runs when it
            // fails; either failure shows the save-failed message and skips the success message.
            bool isSet = _patternAgent.SetRunParam(_patternInfo, RunParam) == ErrorCodes.FUNC_OK;
            if (_patternAgent.Save(_patternInfo) != ErrorCodes.FUNC_OK || !isSet)
            {
                MessageBoxUtil.ShowMessageBoxError(StrTokens.MSG_E_SaveFailed);
                return;
            }
            MessageBoxUtil.ShowMessageBoxOk(StrTokens.MSG_O_SaveCompleted);
        }
        private void Cancel(object obj)
        {
            // Find graphics are cleared before closing; obj is expected to be the window, passed
            // as the command parameter, and any other value leaves it open.
            ClosingWindow();
            CloseWindow(obj);
        }
        
        private void Delete(object obj)
        {
            MessageBoxResult result = MessageBoxUtil.ShowMessageBoxQuestion(StrTokens.MSG_Q_Delete);
            if (result == MessageBoxResult.Yes)
            {
                // The existence check and removal run synchronously on the UI dispatcher, so
                // IsPatternRegistered is updated on that thread before Delete returns.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (_patternAgent.IsPatternExist(_patternInfo.GetPatternIndex()) == true)
                    {
                        if (_patternAgent.Remove(_patternInfo) == ErrorCodes.FUNC_OK)
                        {
                            IsPatternRegistered = false;
                        }
                    }
                });
            }
        }

        private void ClosingWindow()
        {
            // Only the find layer is cleared; train and measure graphics stay on the display.
            _cameraDisplay.ClearFindGraphics();

        }
        private void CloseWindow(object obj)
        {
            Window window = obj as Window;
            if (window != null)
            {
                window.Close();
            }
        }
        private void SetLight(object obj)
        {
            PatternLightWindowManager.ShowLightSettingWindow(_fovInfo, _patternInfo);
        }
        private void ResetWindow()
        {
            // A minimized window is restored before it is moved back to its default position.
            if (_window.WindowState == WindowState.Minimized)
            {
                _window.WindowState = WindowState.Normal;
            }
            (_window as IPatternSettingWindow).ResetPosition();
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            _window = null;
        }

        private void SetFindROI(object obj)
        {
            MIL_ID image = _cameraDisplay.GetImage();
            // Without a displayed image there is no size to fit the ROI to, so nothing is added.
            if (image != MIL.M_NULL)
            {
                ImageSize imageSize = MilCommon.MilEnvironment.GetImageSize(image);
                ROI runROI = GetFindROIFromRunParam(imageSize, RunParam);
                _cameraDisplay.AddFindRoi(runROI, false);
            }
        }
        private ROI GetFindROIFromRunParam(ImageSize imageSize, EdgeFinderRunParam runParam)
        {
            // A stored ROI is reused only if it is valid for this image size; otherwise a 500 by
            // 500 unrotated ROI is centred on the image, e.g. a 2000 by 1000 image gives a centre
            // of (1000, 500).
            if (runParam.IsValidFindRoi(imageSize) == true)
            {
                return runParam.GetFindRoi();
            }
            else
            {
                return new ROI(new ImagePoint(imageSize.Width * 0.5, imageSize.Height * 0.5),
                               500.0, 500.0, Angle.CreateWithDegree(0.0));
            }
        }
        private void FindPattern(object obj)
        {
            // Inactive patterns are rejected before the display is touched.
            if (_patternInfo.IsActivated == false)
            {
                MessageBoxUtil.ShowMessageBoxError(StrTokens.MSG_E_PatternNotActivated);
                return;
            }

            if (_cameraDisplay != null)
            {
                MIL_ID image = _cameraDisplay.GetImage();

                // As in Save, a drawn ROI replaces RunParam's find ROI, but here it is only handed
                // to the agent, not saved.
                if (_cameraDisplay.HasFindRoi() == true)
                {
                    RunParam.SetFindROI(_cameraDisplay.GetFindRoi().Clone() as ROI);
                }

                // All three graphics layers are cleared so only this run's result is drawn.
                _cameraDisplay.ClearTrainGraphics();
                _cameraDisplay.ClearFindGraphics();
                _cameraDisplay.ClearMeasureGraphics();


                // RunParam is handed to the agent before Find, which takes no run parameters
                // itself, so the run uses the current edits; the return code is not checked.
                _patternAgent.SetRunParam(_patternInfo, RunParam);

                PatternResult patternResult =_patternAgent.Find(_patternInfo, image, null);
                _patternAgent.Draw(_patternInfo, patternResult, _cameraDisplay, false);

                // Only NotFound triggers a message; any other status leaves just the drawn result.
                if (patternResult.Status == eFoundStatus.NotFound)
                {
                    MessageBoxUtil.ShowMessageBoxError(StrTokens.MSG_E_PatternNotFound);
                }
            }
        }

        #endregion    
    }
}
