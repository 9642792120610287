/*
 * A view model that edits one line-finder pattern's registration and run parameters through a
 * PatternAgentBase, exposing them as commands and bindable properties for a LineSettingView. The
 * constructor loads the registration state, the run parameters and the fixture pattern list, then
 * registers itself with the shared CameraDisplay as the graphics-event subscriber for its pattern;
 * UpdateAngleOfRoi takes FindRoi angle changes and writes them into RunParam. Create, Copy,
 * Delete, Save and FindPattern call the agent and then refresh the bound state. Save and
 * FindPattern take the search ROI from the display only when the display's current pattern is this
 * one, which SetFindROI arranges. At most one preprocessing child window is tracked in
 * _childWindow, and it is cleared when that window closes.
 */
using Aurora.Api;
using Aurora.Api.DataType;
using Aurora.View;
using Matrox.MatroxImagingLibrary;
using MilCommon;
using MilPattern;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Windows;
using System.Windows.Input;
using VisionCommon;
using VisionCommonUI;
using Resources = VisionCommonUI.Resources;

namespace MilUI
{
    /// <summary>
    /// LineSettingWindow creates one instance per pattern tab, so several of these can be alive at
    /// once on the same CameraDisplay and agent.
    /// </summary>
    public class LineSettingViewModel : NotifyPropertyChangedBase, IGraEventSubscriber
    {
        #region Command
        public ICommand CMD_VisibleChanged { get; }

        public ICommand CMD_Copy { get; }

        public ICommand CMD_Create { get; }

        public ICommand CMD_Save { get; }

        public ICommand CMD_Cancel { get; }

        public ICommand CMD_Delete { get; }

        public ICommand CMD_SetLight { get; }

        public ICommand CMD_SetPreProc { get; }

        public ICommand CMD_SetFindROI { get; }

        public ICommand CMD_FindPattern { get; }
        #endregion

        #region ViewModel
        //SubPattern여부
        public bool IsSubPattern { get; set; }

        bool _isPatternRegistered;
        public bool IsPatternRegistered 
        { 
            get => _isPatternRegistered; 
            set => SetProperty(ref _isPatternRegistered, value); 
        }

        /// <summary>
        /// This flag and IsSubPatternNotRegistered are only set in UpdateControlButtons, and each
        /// is always false for a main pattern.
        /// </summary>
        bool _isSubPatternRegistered;
        public bool IsSubPatternRegistered 
        { 
            get => _isSubPatternRegistered;
            set => SetProperty(ref _isSubPatternRegistered, value);
        }

        bool _isSubPatternNotRegistered;

        //SubPattern이나 미등록일때 Mask없음 알림
        public bool IsSubPatternNotRegistered 
        { 
            get => _isSubPatternNotRegistered; 
            set => SetProperty(ref _isSubPatternNotRegistered, value); 
        }

        PatternInfo _patternInfo;
        public PatternInfo PatternInfo
        {
            get => _patternInfo; 
            set => SetProperty(ref _patternInfo, value);
        }

        LineFinderRunParam _runParam;
        public LineFinderRunParam RunParam
        {
            get => _runParam; 
            set => SetProperty(ref _runParam, value);
        }

        /// <summary>
        /// Fixture pattern indexes the agent reports for this pattern's FOV; reloaded after a
        /// successful create or copy.
        /// </summary>
        IEnumerable<int> _fixturePatterns;
        public IEnumerable<int> FixturePatterns
        {
            get => _fixturePatterns;
            set => SetProperty(ref _fixturePatterns, value);
        }
        #endregion

        #region Combos
        Logger _logger = new Logger("LineSettingViewModel");

        /// <summary>
        /// Each combo source holds every value of its enum, built once per instance.
        /// </summary>
        public IEnumerable<eModelType> ModelTypeItems { get; } = Enum.GetValues(typeof(eModelType)).Cast<eModelType>();

        public IEnumerable<eMilSpeed> SpeedItems { get; } = Enum.GetValues(typeof(eMilSpeed)).Cast<eMilSpeed>();

        public IEnumerable<eMilDetailLevel> DetailLevelItems { get; } = Enum.GetValues(typeof(eMilDetailLevel)).Cast<eMilDetailLevel>();

        public IEnumerable<eMilAccuracy> AccuracyItems { get; } = Enum.GetValues(typeof(eMilAccuracy)).Cast<eMilAccuracy>();
        #endregion

        PatternAgentBase _patternAgent;
        CameraDisplay _cameraDisplay;
        FovInfo _fovInfo;
        /// <summary>
        /// The open preprocessing window, or null when none is open; OnWindowClosed sets it back to
        /// null.
        /// </summary>
        Window _childWindow = null;
       

        public LineSettingViewModel(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milcameraDisplay, FovInfo fovInfo)
        {
            _patternAgent = patternAgent;
            _patternInfo = patternInfo;
            _cameraDisplay = milcameraDisplay;
            _fovInfo = fovInfo;

            // Fixed at construction from the pattern index and never recomputed, unlike the
            // registration flags.
            IsSubPattern = PatternConstants.IsSubPattern(_patternInfo.GetPatternIndex());

            CMD_VisibleChanged = new DelegateCommand(VisibleChanged);
            CMD_Copy = new DelegateCommand(Copy);
            CMD_Create = new DelegateCommand(Create);
            CMD_Save = new DelegateCommand(Save);
            CMD_Cancel = new DelegateCommand(Cancel);
            CMD_Delete = new DelegateCommand(Delete);
            CMD_SetLight = new DelegateCommand(SetLight);
            CMD_SetPreProc = new DelegateCommand(SetPreProc);
            CMD_SetFindROI = new DelegateCommand(SetFindROI);
            CMD_FindPattern = new DelegateCommand(FindPattern);
           

            // Update sets RunParam before the display subscription is made, so angle updates
            // routed to UpdateAngleOfRoi find an object to write into.
            Update();

            _cameraDisplay.SetGraEventSubscriber(_patternInfo, this);
        }

        void Update()
        {
            InitRegistered();
            InitRunParam();
            InitFixturePatterns();
            UpdateControlButtons(IsPatternRegistered);
        }

        public void InitRegistered()
        {
            IsPatternRegistered = _patternAgent.IsPatternExist(_patternInfo.GetPatternIndex());
        }

        public void InitRunParam()
        {
            // A registered pattern shows its stored parameters; an unregistered one gets a fresh
            // default LineFinderRunParam, so the bindings have an object in both cases.
            if (_patternAgent.IsPatternExist(_patternInfo.GetPatternIndex()))
            {
                RunParam = _patternAgent.GetRunParam(_patternInfo) as LineFinderRunParam;
            }
            else
            {
                RunParam = new LineFinderRunParam();
            }
        }

        public void InitFixturePatterns()
        {
            FixturePatterns = _patternAgent.GetFixturePatternIndexListForFov(_patternInfo);
        }

        /// <summary>
        /// Takes the outcome the caller already knows instead of asking the agent again as
        /// InitRegistered does.
        /// </summary>
        void UpdateControlButtons(bool isPatternRegistered)
        {
            IsPatternRegistered = isPatternRegistered;
            this.IsSubPatternRegistered = IsSubPattern && isPatternRegistered;
            this.IsSubPatternNotRegistered = IsSubPattern &&  !isPatternRegistered;
        }

        void VisibleChanged(object obj)
        {
            // The command parameter must be the new visibility as a boxed bool; any other value
            // makes the cast throw.
            var isVisible = (bool)obj;
            // Hiding closes the preprocessing window and clears find results; showing clears stale
            // find and measure results left by other patterns.
            if (isVisible == false)
            {
                CloseChildWindow();
                ClosingWindow();
            }
            else
            {
                _cameraDisplay.ClearFindGraphics(eGraphicToClear.ResultOnly);
                _cameraDisplay.ClearMeasureGraphics(eGraphicToClear.ResultOnly);
            }
        }

        void Copy(object obj)
        {
            var result = MessageBoxUtil.ShowMessageBoxQuestion(Resources.StrTokens.MSG_Q_CopyPatternZero);
            if (result == MessageBoxResult.Yes)
            {
                // The source is the main pattern for this index. If it is null or the copy fails,
                // nothing changes and no message is shown.
                PatternInfo patternInfo = _patternAgent.GetMainPatternInfo(_patternInfo.GetPatternIndex());
                if (patternInfo != null && _patternAgent.CopyPattern(patternInfo.GetPatternIndex(), _patternInfo.GetPatternIndex()) == ErrorCodes.FUNC_OK)
                {
                    InitRunParam();
                    InitFixturePatterns();
                    UpdateControlButtons(true);
                    MessageBoxUtil.ShowMessageBoxOk(Resources.StrTokens.MSG_O_CopyCompleted);
                }
            }
        }

        void Create(object obj)
        {
            if (_patternAgent.IsPatternExist(_patternInfo.GetPatternIndex()) == false)
            {
                // && stops after a failed Create, so Save runs only on a created pattern; neither
                // failure is reported to the user.
                if (_patternAgent.Create(_patternInfo) == ErrorCodes.FUNC_OK
                    && _patternAgent.Save(_patternInfo) == ErrorCodes.FUNC_OK)
                {
                    InitRunParam();
                    InitFixturePatterns();
                    UpdateControlButtons(true);
                    MessageBoxUtil.ShowMessageBoxOk(Resources.StrTokens.MSG_O_RegisterCompleted);
                }
            }
        }

        /// <summary>
        /// Command wrapper that only turns the Save() result into a message box.
        /// </summary>
        void Save(object obj)
        {
            if (Save())
            {
                MessageBoxUtil.ShowMessageBoxOk(Resources.StrTokens.MSG_O_SaveCompleted);
            }
            else
            {
                MessageBoxUtil.ShowMessageBoxError(Resources.StrTokens.MSG_E_SaveFailed);
            }
        }

        /// <summary>
        /// True only when the agent took the run parameters and saved the pattern; the save runs
        /// even when the parameters were refused.
        /// </summary>
        public bool Save()
        {
            // The ROI drawn on the display for this pattern takes precedence over the stored one
            // (the line width and intersection windows show two lines on one display); it is
            // cloned so later edits on the display do not change the saved parameters.
            if (_cameraDisplay.HasFindRoi() && _cameraDisplay.GetCurrentPatternInfo() == _patternInfo)
            {
                RunParam.FindROI = _cameraDisplay.GetFindRoi().Clone() as ROI;
            }
            // Stored before the return statement so the && there cannot skip the agent's Save.
            bool isSet = _patternAgent.SetRunParam(_patternInfo, RunParam) == ErrorCodes.FUNC_OK;
            return _patternAgent.Save(_patternInfo) == ErrorCodes.FUNC_OK && isSet;
        }

        void Cancel(object obj)
        {
            // Order: the child window is closed and find results are cleared before the window
            // passed as the command parameter is closed.
            CloseChildWindow();
            ClosingWindow();
            CloseWindow(obj);
        }

        void Delete(object obj)
        {
            var result = MessageBoxUtil.ShowMessageBoxQuestion(Resources.StrTokens.MSG_Q_Delete);
            if (result == MessageBoxResult.Yes)
            {
                if (_patternAgent.IsPatternExist(_patternInfo.GetPatternIndex()))
                {
                    if (_patternAgent.Remove(_patternInfo) == ErrorCodes.FUNC_OK)
                    {
                        // Only the flags change; RunParam and FixturePatterns keep the values of
                        // the removed pattern.
                        UpdateControlButtons(false);
                    }
                }
            }
        }

        void ClosingWindow()
        {
            _cameraDisplay.ClearFindGraphics(eGraphicToClear.ResultOnly);
        }

        void CloseWindow(object obj)
        {
            // Anything that is not a Window, including null, is ignored.
            Window win = obj as Window;
            if (win != null)
            {
                win.Close();
            }
        }

        void CloseChildWindow()
        {
            if (_childWindow != null)
            {
                _childWindow.Close();
            }
        }

        void SetLight(object obj)
        {
            PatternLightWindowManager.ShowLightSettingWindow(_fovInfo, _patternInfo);
        }

        void SetPreProc(object obj)
        {
            // Only one preprocessing window is created. A second click restores and repositions
            // the existing one.
            if (_childWindow == null)
            {
                _childWindow = new PreProcessingWindow(_patternInfo, _cameraDisplay);
                (_childWindow as IPatternSettingWindow).ResetPosition();
                _childWindow.Closed += OnWindowClosed;
                // Owned by the application's main window so it stays above it.
                _childWindow.Owner = Application.Current.MainWindow;
                _childWindow.Show();
            }
            else
            {
                ResetWindow();
            }
        }

        void ResetWindow()
        {
            // Called only while _childWindow is non-null. The window must implement
            // IPatternSettingWindow for the cast below.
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
            // Makes this pattern the display's current one, which is the check Save and
            // FindPattern use before taking the on-screen ROI.
            _cameraDisplay.SetCurrentPatternInfo(_patternInfo);

            MIL_ID imageId = _cameraDisplay.GetImage();

            // With no image on the display, no ROI is drawn.
            if (imageId != MIL.M_NULL)
            {
                var imageSize = MilEnvironment.GetImageSize(imageId);

                var roi = GetFindROIFromRunParam(imageSize, RunParam);
                _cameraDisplay.AddFindRoi(roi, true, eColor.DodgerBlue);
            }
        }

        ROI GetFindROIFromRunParam(ImageSize imageSize, LineFinderRunParam runParam)
        {
            // Width and height must lie strictly between 0 and the image size; position is not
            // checked. Example: on a 640×480 image a 100×500 ROI fails the height test, so a
            // 100×300 ROI centred at (320, 240) at 0° is returned instead.
            if (0 < runParam.FindROI.Width && runParam.FindROI.Width < imageSize.Width
                && 0 < runParam.FindROI.Height && runParam.FindROI.Height < imageSize.Height)
            {
                return runParam.FindROI.Clone() as ROI;
            }

            return new ROI(new ImagePoint(imageSize.Width * 0.5d, imageSize.Height * 0.5d), 100, 300, Angle.CreateWithDegree(0));
        }

        public void UpdateAngleOfFindRoi(double roiAngle)
        {
            _cameraDisplay.UpdateAngleOfFindRoi(roiAngle); 
        }

        void FindPattern(object obj)
        {
            // An inactive pattern is reported and not searched.
            if (_patternInfo.IsActivated == false)
            {
                MessageBoxUtil.ShowMessageBoxError(Resources.StrTokens.MSG_E_PatternNotActivated);
                return;
            }

            if (_cameraDisplay != null)
            {
                MIL_ID currentCameraImageID = _cameraDisplay.GetImage();

                // Copies this pattern's on-screen ROI into the run parameters before they are pushed
                // to the agent, so the search uses what the user sees.
                if (_cameraDisplay.HasFindRoi() && _cameraDisplay.GetCurrentPatternInfo() == _patternInfo)
                {
                    RunParam.FindROI = _cameraDisplay.GetFindRoi().Clone() as ROI;
                }

                _cameraDisplay.ClearFindGraphics(eGraphicToClear.ResultOnly);
                _cameraDisplay.ClearMeasureGraphics(eGraphicToClear.ResultOnly);
                // The SetRunParam result is not checked, and nothing is saved here; the parameters
                // reach storage only through Save.
                _patternAgent.SetRunParam(_patternInfo, RunParam);

                var resultObj = _patternAgent.Find(_patternInfo, currentCameraImageID);
                // Results are drawn before the status is checked, so the display is updated even
                // when nothing is found.
                _patternAgent.Draw(_patternInfo, resultObj, _cameraDisplay);
                
                if (resultObj.Status == eFoundStatus.NotFound)
                {
                    MessageBoxUtil.ShowMessageBoxError(Resources.StrTokens.MSG_E_PatternNotFound);
                    return;
                }
            }
        }

        public void UpdateAngleOfRoi(eGraRoiType graRoiType, object param)
        {
            if (graRoiType == eGraRoiType.FindRoi)
            {
                // param must be a boxed double in degrees and is rounded to one decimal (12.347
                // becomes 12.3). Other ROI types are ignored.
                RunParam.FindROI.Angle.Degree = System.Math.Round((double)param, 1);
                // The angle is changed inside the existing object, so no setter raises a change;
                // this notification refreshes the RunParam bindings.
                NotifyPropertyChanged("RunParam");
            }
        }
    }
}
