/*
 * Backs the settings view for one brightness pattern. It exposes commands that register, save,
 * delete and search the pattern through a shared pattern agent, and it draws results on a camera
 * display. The constructor stores the agent, pattern info, display and field-of-view info, wires
 * every command, and then reads the registration state, run parameters and fixture pattern indices
 * from the agent. Save and FindPattern both copy the display's find ROI into RunParam before
 * pushing it to the agent, so a region drawn on screen takes precedence over the stored one.
 * Hiding the view or cancelling clears find graphics from the display.
 */
using Aurora.Api;
using Aurora.View;
using MilPattern;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VisionCommon;
using VisionCommonUI;
using VisionCommonUI.Resources;

namespace MilUI
{
    public class BrightnessSettingViewModel : NotifyPropertyChangedBase
    {
        bool _isPatternRegistered = false;
        public ICommand CMD_VisibleChanged { get; }
        public ICommand CMD_Create { get; }
        public ICommand CMD_Save { get; }
        public ICommand CMD_Cancel { get; }
        public ICommand CMD_Delete { get; }
        public ICommand CMD_SetLight { get; }
        public ICommand CMD_SetPreProc { get; }
        public ICommand CMD_SetFindROI { get; }
        public ICommand CMD_FindPattern { get; }

        /// <summary>
        /// Set once in the constructor from the pattern index. It is a plain auto-property, so it
        /// raises no change notification.
        /// </summary>
        public bool IsSubPattern { get; set; }

        public bool IsPatternRegistered
        {
            get { return _isPatternRegistered; }
            set { SetProperty(ref _isPatternRegistered, value); }
        }
        private PatternInfo _patternInfo;

        public PatternInfo PatternInfo
        {
            get { return _patternInfo; }
            set { SetProperty(ref _patternInfo, value); }
        }
        private BrightnessRunParam _runParam;

        public BrightnessRunParam RunParam
        {
            get { return _runParam; }
            set { SetProperty(ref _runParam, value); }
        }
        private IEnumerable<int> _fixturePatterns;

        public IEnumerable<int> FixturePatterns
        {
            get { return _fixturePatterns; }
            set { SetProperty(ref _fixturePatterns, value); }
        }



        Logger _logger = new Logger(typeof(BrightnessSettingViewModel).Name);
        PatternAgentBase _patternAgent;
        CameraDisplay _cameraDisplay;
        FovInfo _fovInfo;
        Window _childWindow = null;
        public BrightnessSettingViewModel(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milCameraDisplay, FovInfo fovInfo)
        {
            _patternAgent = patternAgent;
            _patternInfo = patternInfo;
            _cameraDisplay = milCameraDisplay;
            _fovInfo = fovInfo;
            // Computed from the same pattern index that later decides registration, so a sub
            // pattern and its run parameters are looked up under that sub index.
            IsSubPattern = PatternConstants.IsSubPattern(_patternInfo.GetPatternIndex());

            CMD_VisibleChanged = new DelegateCommand(VisibleChanged);
            CMD_Create = new DelegateCommand(Create);
            CMD_Save = new DelegateCommand(Save);
            CMD_Cancel = new DelegateCommand(Cancel);
            CMD_Delete = new DelegateCommand(Delete);
            CMD_SetLight = new DelegateCommand(SetLight);
            CMD_SetPreProc = new DelegateCommand(SetPreProc);
            CMD_SetFindROI = new DelegateCommand(SetFindROI);
            CMD_FindPattern = new DelegateCommand(FindPattern);
            // The registration flag is read first, then the run parameters, which fall back to a
            // new default object when the agent holds no pattern at this index.
            InitRegistered();
            InitRunParam();
            InitFixturePatterns();
        }
        public void InitRegistered()
        {
            IsPatternRegistered = _patternAgent.IsPatternExist(_patternInfo.GetPatternIndex());
        }
        public void InitRunParam()
        {
            if (_patternAgent.IsPatternExist(_patternInfo.GetPatternIndex()))
            {
                // The 'as' cast gives null when the agent returns a run parameter of another type.
                RunParam = _patternAgent.GetRunParam(_patternInfo) as BrightnessRunParam;
            }
            else
            {
                RunParam = new BrightnessRunParam();
            }
        }
        public void InitFixturePatterns()
        {
            FixturePatterns = _patternAgent.GetFixturePatternIndexListForFov(_patternInfo);
        }

        void VisibleChanged(object obj)
        {
            // Receives the bool NewValue forwarded by the view's IsVisibleChanged handler, and
            // only the change to hidden does anything.
            bool isVisible = (bool)obj;
            if (isVisible == false)
            {
                ClosingWindow();
            }
        }

        void Create(object obj)
        {
            // Create does nothing when the pattern already exists. Registration is marked and
            // confirmed only when both the agent's Create and Save return OK, and any other result
            // passes without a message.
            if (!_patternAgent.IsPatternExist(_patternInfo.GetPatternIndex()))
            {
                if (_patternAgent.Create(_patternInfo) == (int)eErrorCode.OK)
                {
                    if (_patternAgent.Save(_patternInfo) == (int)eErrorCode.OK)
                    {
                        IsPatternRegistered = true;
                        MessageBoxUtil.ShowMessageBoxOk(StrTokens.MSG_O_RegisterCompleted);
                    }
                }
            }
        }
        void Save(object obj)
        {
            if (_cameraDisplay.HasFindRoi())
            {
                // A find ROI drawn on the display replaces the one in RunParam. A Clone of the
                // display's ROI is stored rather than the display's own object.
                RunParam.SetFindROI(_cameraDisplay.GetFindRoi().Clone() as ROI);
            }
            // 그 전에.. runparam이 update가 되어 있어야 함.
            bool isSet = _patternAgent.SetRunParam(_patternInfo, RunParam) == (int)eErrorCode.OK;
            // The agent's Save runs even when SetRunParam did not return OK. Either non-OK result
            // shows the save-failed message and skips the success message.
            if (_patternAgent.Save(_patternInfo) != (int)eErrorCode.OK || !isSet)
            {
                MessageBoxUtil.ShowMessageBoxError(StrTokens.MSG_E_SaveFailed);
                return;
            }
            MessageBoxUtil.ShowMessageBoxOk(StrTokens.MSG_O_SaveCompleted);
        }
        void Cancel(object obj)
        {
            // Clears find graphics first, then closes the command parameter only if it is a
            // Window. Any other parameter just clears the graphics.
            ClosingWindow();
            CloseWindow(obj);
        }

        void Delete(object obj)
        {
            var result = MessageBoxUtil.ShowMessageBoxQuestion(StrTokens.MSG_Q_Delete);

            if (result == MessageBoxResult.Yes)
            {
                // Removal runs through the application dispatcher so that IsPatternRegistered
                // changes on the UI thread. The flag keeps its value when the pattern is not found
                // or Remove is not OK.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    if (_patternAgent.IsPatternExist(_patternInfo.GetPatternIndex()))
                    {
                        if (_patternAgent.Remove(_patternInfo) == (int)eErrorCode.OK)
                        {
                            IsPatternRegistered = false;
                        }
                    }
                });
            }
        }
        void ClosingWindow()
        {
            _cameraDisplay.ClearFindGraphics(eGraphicToClear.Context);
        }
        void CloseWindow(object obj)
        {
            Window window = obj as Window;
            if (window != null)
            {
                window.Close();
            }
        }

        void SetLight(object obj)
        {
            // Light settings are handled entirely by PatternLightWindowManager, using this view
            // model's field-of-view and pattern info.
            PatternLightWindowManager.ShowLightSettingWindow(_fovInfo, _patternInfo);
        }

        void SetPreProc(object obj)
        {
            // 한개 열려있으면 다시 열리면 그걸 보여줌.
            if (_childWindow == null)
            {
                // At most one preprocessing window exists per view model. It is cached in
                // _childWindow and shown non-modally, owned by the main window.
                _childWindow = new PreProcessingWindow(_patternInfo, _cameraDisplay);
                (_childWindow as IPatternSettingWindow).ResetPosition();
                // The Closed handler clears the cache, so the next call builds a fresh window
                // instead of reusing a closed one.
                _childWindow.Closed += OnWindowClosed;
                _childWindow.Owner = System.Windows.Application.Current.MainWindow;
                _childWindow.Show();
            }
            else
            {
                ResetWindow();
            }
        }
        void ResetWindow()
        {
            // Restores a minimized window before moving it back into position, so a repeated click
            // brings the existing window into view.
            if (_childWindow.WindowState == WindowState.Minimized)
            {
                _childWindow.WindowState = WindowState.Normal;
            }
            (_childWindow as IPatternSettingWindow).ResetPosition();
        }
        void OnWindowClosed(object sender, System.EventArgs e)
        {
            _childWindow = null;
        }

        void SetFindROI(object obj)
        {
            Matrox.MatroxImagingLibrary.MIL_ID image = _cameraDisplay.GetImage();
            // Without an image nothing is added, because the fallback ROI is sized from the image.
            if (image != Matrox.MatroxImagingLibrary.MIL.M_NULL)
            {
                Aurora.Api.DataType.ImageSize imageSize = MilCommon.MilEnvironment.GetImageSize(image);
                ROI findRoi = GetFindROIFromRunParam(imageSize, RunParam);
                _cameraDisplay.AddFindRoi(findRoi);
            }
        }

        ROI GetFindROIFromRunParam(Aurora.Api.DataType.ImageSize imageSize, BrightnessRunParam runParam)
        {
            if (runParam.IsValidFindRoi(imageSize))
            {
                return runParam.GetFindRoi();
            }
            else
            {
                // The fallback is a 500 by 500 region with zero rotation, centred in the image.
                // For example, a 2000 by 1000 image gives a centre of (1000, 500).
                return new ROI(new ImagePoint(imageSize.Width * 0.5, imageSize.Height * 0.5), 500, 500, Angle.CreateWithDegree(0));
            }
        }
        void FindPattern(object obj)
        {
            // Checks run in order: activation, then display, then image. Each failure shows its
            // own message, except a null display, which returns silently.
            if (_patternInfo.IsActivated == false)
            {
                MessageBoxUtil.ShowMessageBoxError(StrTokens.MSG_E_PatternNotActivated);
            }
            else if (_cameraDisplay != null)
            {
                Matrox.MatroxImagingLibrary.MIL_ID image = _cameraDisplay.GetImage();
                if (image == Matrox.MatroxImagingLibrary.MIL.M_NULL)
                {
                    MessageBoxUtil.ShowMessageBoxError(StrTokens.MSG_E_ImageNotReady);
                }
                else
                {
                    if (_cameraDisplay.HasFindRoi())
                    {
                        RunParam.SetFindROI(_cameraDisplay.GetFindRoi().Clone() as ROI);
                    }
                    // Clears train, find and measure graphics of the context kind, so only this
                    // search's result is drawn.
                    _cameraDisplay.ClearTrainGraphics(eGraphicToClear.Context);
                    _cameraDisplay.ClearFindGraphics(eGraphicToClear.Context);
                    _cameraDisplay.ClearMeasureGraphics(eGraphicToClear.Context);
                    _patternAgent.SetRunParam(_patternInfo, RunParam); // 개별 PatternAgent 별로만 가능. 
                    var result = _patternAgent.Find(_patternInfo, image, null);
                    // The result is drawn whatever its status, and only NotFound adds an error
                    // message on top.
                    _patternAgent.Draw(_patternInfo, result, _cameraDisplay, false);
                    if (result.Status == eFoundStatus.NotFound)
                    {
                        MessageBoxUtil.ShowMessageBoxError(StrTokens.MSG_E_PatternNotFound);
                    }
                }
            }
        }
    }
}
