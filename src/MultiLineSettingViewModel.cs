/*
 * Binds a line-finder pattern settings screen to a pattern agent and a camera display. The
 * constructor reads the registration state, run parameters and fixture indices, then registers
 * itself with the display as the graphic-event subscriber for this pattern. SetFindROI draws one
 * find region for each main pattern sharing this pattern id and for each sub pattern, and keeps a
 * map from sub id to display label. Save uses that map to read the regions back into each
 * pattern's run parameters. Hiding the view drops the map and the display's multi-ROI event, and
 * closes the preprocessing window, which is held in a single field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Aurora;
using Aurora.View;
using Aurora.Api;
using Aurora.Api.DataType;
using MilCommon;
using MilPattern;
using Matrox.MatroxImagingLibrary;
using VisionCommon;
using VisionCommonUI;
using Resources = VisionCommonUI.Resources;

namespace MilUI
{
    public class MultiLineSettingViewModel : NotifyPropertyChangedBase, IGraEventSubscriber
    {
        private Logger _logger = new Logger("LineSettingViewModel");

        #region UI Bind Item Lists
        /// <summary>
        /// Each list holds every value of its enum, sorted by underlying value, for the bound
        /// selectors.
        /// </summary>
        public IEnumerable<eModelType> ModelTypeItems { get; } = Enum.GetValues(typeof(eModelType)).Cast<eModelType>();
        public IEnumerable<eMilSpeed> SpeedItems { get; } = Enum.GetValues(typeof(eMilSpeed)).Cast<eMilSpeed>();
        public IEnumerable<eMilDetailLevel> DetailLevelItems { get; } = Enum.GetValues(typeof(eMilDetailLevel)).Cast<eMilDetailLevel>();
        public IEnumerable<eMilAccuracy> AccuracyItems { get; } = Enum.GetValues(typeof(eMilAccuracy)).Cast<eMilAccuracy>();
        #endregion

        bool _isPatternRegistered;
        bool _isSubPatternRegistered;
        /// <summary>
        /// This is not the negation of IsSubPatternRegistered: for a main pattern both flags are
        /// false.
        /// </summary>
        bool _isSubPatternNotRegistered;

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
        /// <summary>
        /// Set once in the constructor from the pattern index and never raised as a change.
        /// </summary>
        public bool IsSubPattern { get; set; }
        public bool IsPatternRegistered { get => _isPatternRegistered; set => SetProperty(ref _isPatternRegistered, value); }
        public bool IsSubPatternRegistered { get => _isSubPatternRegistered; set => SetProperty(ref _isSubPatternRegistered, value); }
        public bool IsSubPatternNotRegistered { get => _isSubPatternNotRegistered; set => SetProperty(ref _isSubPatternNotRegistered, value); }
        public PatternInfo PatternInfo { get => _patternInfo; set => SetProperty(ref _patternInfo, value); }
        public LineFinderRunParam RunParam { get => _runParam; set => SetProperty(ref _runParam, value); }
        public IEnumerable<int> FixturePatterns { get => _fixturePatterns; set => SetProperty(ref _fixturePatterns, value); }

        private PatternInfo _patternInfo;
        private LineFinderRunParam _runParam;
        private IEnumerable<int> _fixturePatterns;

        private PatternAgentBase _patternAgent;
        private CameraDisplay _cameraDisplay;
        private FovInfo _fovInfo;

        /// <summary>
        /// At most one preprocessing window is open at a time; OnWindowClosed resets this field so
        /// the next SetPreProc creates a new one.
        /// </summary>
        private System.Windows.Window _childWindow = null;
        /// <summary>
        /// Maps each pattern's sub id to the label of its region on the display. It is filled by
        /// SetFindROI and is null before that and after the view is hidden.
        /// </summary>
        private Dictionary<int, MIL_INT> _roiLabels;

        public MultiLineSettingViewModel(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milcameraDisplay, FovInfo fovInfo)
        {
            _patternAgent = patternAgent;
            _patternInfo = patternInfo;
            _cameraDisplay = milcameraDisplay;
            _fovInfo = fovInfo;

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

            Update();

            _cameraDisplay.SetGraEventSubscriber(_patternInfo, this);
        }

        private void Update()
        {
            InitRegistered();
            InitRunParam();
            InitFixturePatterns();
            // This writes IsPatternRegistered again with the value InitRegistered just read, and
            // derives both sub-pattern flags from it.
            UpdateControlButtons(IsPatternRegistered);
        }

        public void InitRegistered()
        {
            IsPatternRegistered = _patternAgent.IsPatternExist(_patternInfo.GetPatternIndex());
        }

        public void InitRunParam()
        {
            // An unregistered pattern gets a default LineFinderRunParam, so the bindings still
            // have an object to show.
            if (_patternAgent.IsPatternExist(_patternInfo.GetPatternIndex()))
                RunParam = _patternAgent.GetRunParam(_patternInfo) as LineFinderRunParam;
            else
                RunParam = new LineFinderRunParam();
        }

        public void InitFixturePatterns()
        {
            FixturePatterns = _patternAgent.GetFixturePatternIndexListForFov(_patternInfo);
        }

        /// <summary>
        /// For a registered sub pattern, IsSubPatternRegistered is true and
        /// IsSubPatternNotRegistered is false; for an unregistered one they swap.
        /// </summary>
        private void UpdateControlButtons(bool isPatternRegistered)
        {
            IsPatternRegistered = isPatternRegistered;
            IsSubPatternRegistered = IsSubPattern && isPatternRegistered;
            IsSubPatternNotRegistered = IsSubPattern && !isPatternRegistered;
        }

        private void VisibleChanged(object obj)
        {
            // The command parameter must be the boxed visibility value; the cast throws on
            // anything else.
            var isVisible = (bool)obj;

            // On hide, the preprocessing window is closed and find graphics cleared, the multi-ROIs
            // with their labels too; on show, old find and measure graphics are cleared so stale
            // results are not shown.
            if (isVisible == false)
            {
                CloseChildWindow();
                ClosingWindow();
                _cameraDisplay.RemoveMultiRoiChangedEvent();
                _roiLabels = null;
            }
            else
            {
                _cameraDisplay.ClearFindGraphics();
                _cameraDisplay.ClearMeasureGraphics();
            }
        }

        private void Copy(object obj)
        {
            MessageBoxResult result = MessageBoxUtil.ShowMessageBoxQuestion(Resources.StrTokens.MSG_Q_CopyPatternZero);
            if (result == MessageBoxResult.Yes)
            {
                // Copies from the main pattern of this index into this index; a missing main
                // pattern counts as a failure. On failure nothing is refreshed and no message is
                // shown.
                PatternInfo pi = _patternAgent.GetMainPatternInfo(_patternInfo.GetPatternIndex());
                int ret = pi == null ? ErrorCodes.FUNC_FAIL : _patternAgent.CopyPattern(pi.GetPatternIndex(), _patternInfo.GetPatternIndex());
                if (ret == ErrorCodes.FUNC_OK)
                {
                    InitRunParam();
                    InitFixturePatterns();
                    UpdateControlButtons(true);
                    MessageBoxUtil.ShowMessageBoxOk(Resources.StrTokens.MSG_O_CopyCompleted);
                }
            }
        }

        private void Create(object obj)
        {
            // Runs only for an unregistered pattern. The new pattern is saved at once, and the
            // screen is refreshed only if both create and save return FUNC_OK; a failure gives no
            // message.
            if (!_patternAgent.IsPatternExist(_patternInfo.GetPatternIndex()))
            {
                int ret = _patternAgent.Create(_patternInfo);
                if (ret == ErrorCodes.FUNC_OK)
                {
                    ret = _patternAgent.Save(_patternInfo);
                    if (ret == ErrorCodes.FUNC_OK)
                    {
                        InitRunParam();
                        InitFixturePatterns();
                        UpdateControlButtons(true);
                        MessageBoxUtil.ShowMessageBoxOk(Resources.StrTokens.MSG_O_RegisterCompleted);
                    }
                }
            }
        }

        private void Save(object obj)
        {
            if (Save())
                MessageBoxUtil.ShowMessageBoxOk(Resources.StrTokens.MSG_O_SaveCompleted);
            else
                MessageBoxUtil.ShowMessageBoxError(Resources.StrTokens.MSG_E_SaveFailed);
        }

        public bool Save()
        {
            int ret;
            bool saved = true;
            // Only main patterns with the same pattern id are included, plus every sub pattern.
            // SetFindROI builds the same set, so each pattern saved here has a label if the set
            // has not changed since.
            var mainPatterns = _patternAgent.GetMainPatterns(_patternInfo).Where(x => x.GetPatternId() == _patternInfo.GetPatternId());
            var subPatterns = _patternAgent.GetSubPatterns(_patternInfo);

            var targetPatterns = new List<PatternInfo>();
            targetPatterns.AddRange(mainPatterns);
            targetPatterns.AddRange(subPatterns);

            for (int i = 0; i < targetPatterns.Count; i++)
            {
                // Each pattern's parameters are fetched from the agent again, not taken from the
                // bound RunParam.
                var rp = _patternAgent.GetRunParam(targetPatterns[i]) as LineFinderRunParam;
                // The find region is read back from the display by sub id, the number SetFindROI
                // gave it. Before SetFindROI has drawn them, or for a pattern created after, the
                // stored region stays.
                if (_roiLabels != null && _roiLabels.TryGetValue(targetPatterns[i].GetPatternSubId(), out MIL_INT roiLabel))
                    rp.FindROI = _cameraDisplay.GetFindRoi(roiLabel).Clone() as ROI;
                ret = _patternAgent.SetRunParam(targetPatterns[i], rp);
                // saved is ANDed with each result, so one failed call makes the whole save report
                // false.
                saved &= ret == ErrorCodes.FUNC_OK;
                // One failing pattern does not stop the rest; the failure is returned once all
                // have been saved.
                ret = _patternAgent.Save(targetPatterns[i]);
                saved &= ret == ErrorCodes.FUNC_OK;
            }
            return saved;
        }

        /// <summary>
        /// obj is expected to be the window to close. Any other value only closes the child window
        /// and clears the find graphics.
        /// </summary>
        private void Cancel(object obj)
        {
            CloseChildWindow();
            ClosingWindow();
            CloseWindow(obj);
        }

        private void Delete(object obj)
        {
            MessageBoxResult result = MessageBoxUtil.ShowMessageBoxQuestion(Resources.StrTokens.MSG_Q_Delete);
            if (result == MessageBoxResult.Yes)
            {
                // On a successful remove only the button flags are reset; RunParam and
                // FixturePatterns keep their old values.
                if (_patternAgent.IsPatternExist(_patternInfo.GetPatternIndex()))
                {
                    int ret = _patternAgent.Remove(_patternInfo);
                    if (ret == ErrorCodes.FUNC_OK)
                    {
                        UpdateControlButtons(false);
                    }
                }
            }
        }

        private void ClosingWindow()
        {
            _cameraDisplay.ClearFindGraphics();
        }

        private void CloseWindow(object obj)
        {
            var window = obj as Window;
            if (window != null)
                window.Close();
        }

        private void CloseChildWindow()
        {
            if (_childWindow != null)
                _childWindow.Close();
        }

        private void SetLight(object obj)
        {
            PatternLightWindowManager.ShowLightSettingWindow(_fovInfo, _patternInfo);
        }

        private void SetPreProc(object obj)
        {
            // The first call creates a modeless window owned by the main window. Later calls,
            // while it is still open, restore it if it is minimized and move it back into place.
            if (_childWindow == null)
            {
                _childWindow = new PreProcessingWindow(_patternInfo, _cameraDisplay);
                (_childWindow as IPatternSettingWindow).ResetPosition();
                _childWindow.Closed += OnWindowClosed;
                _childWindow.Owner = Application.Current.MainWindow;
                _childWindow.Show();
            }
            else
                ResetWindow();
        }

        private void ResetWindow()
        {
            if (_childWindow.WindowState == WindowState.Minimized)
                _childWindow.WindowState = WindowState.Normal;
            (_childWindow as IPatternSettingWindow).ResetPosition();
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            _childWindow = null;
        }
        private void SetFindROI(object obj)
        {
            // If the display has no image, nothing is drawn and _roiLabels keeps its earlier
            // value.
            _cameraDisplay.SetCurrentPatternInfo(_patternInfo);
            MIL_ID image = _cameraDisplay.GetImage();
            if (image != MIL.M_NULL)
            {
                ImageSize imageSize = MilEnvironment.GetImageSize(image);
                var patterns = _patternAgent.GetMainPatterns(_patternInfo).Where(x => x.GetPatternId() == _patternInfo.GetPatternId()).Concat(_patternAgent.GetSubPatterns(_patternInfo));
                var rois = patterns.Select(p => (p.GetPatternSubId(), GetFindROIFromRunParam(imageSize, _patternAgent.GetRunParam(p) as LineFinderRunParam))).ToList();
                // The out argument replaces the whole label map with the labels of the regions
                // just drawn.
                _cameraDisplay.AddFindMultiRoi(rois, out _roiLabels, true);
            }
        }

        /// <summary>
        /// A stored region is used only if its width and height are both strictly between zero and
        /// the image size. Otherwise a 100 by 300 region at angle zero is centred on the image. For
        /// a 2448 by 2048 image with a stored width of 0, the region is centred at (1224, 1024). A
        /// width equal to the image width is also rejected.
        /// </summary>
        private ROI GetFindROIFromRunParam(ImageSize imageSize, LineFinderRunParam runParam)
        {
            if (0 < runParam.FindROI.Width && runParam.FindROI.Width < imageSize.Width &&
                0 < runParam.FindROI.Height && runParam.FindROI.Height < imageSize.Height)
            {
                return runParam.FindROI.Clone() as ROI;
            }
            else
                return new ROI(new ImagePoint(imageSize.Width * 0.5, imageSize.Height * 0.5), 100, 300, Angle.CreateWithDegree(0));
        }

        public void UpdateAngleOfFindRoi(double roiAngle)
        {
            _cameraDisplay.UpdateAngleOfFindRoi(roiAngle);
        }

        /// <summary>
        /// A deactivated pattern is reported and not searched. Otherwise both graphic layers are
        /// cleared, the result is drawn, and a not-found status is reported after drawing.
        /// </summary>
        private void FindPattern(object obj)
        {
            if (!_patternInfo.IsActivated)
            {
                MessageBoxUtil.ShowMessageBoxError(Resources.StrTokens.MSG_E_PatternNotActivated);
                return;
            }

            if (_cameraDisplay != null)
            {
                var image = _cameraDisplay.GetImage();
                PatternResult pr;

                _cameraDisplay.ClearFindGraphics();
                _cameraDisplay.ClearMeasureGraphics();

                pr = _patternAgent.Find(_patternInfo, image);
                _patternAgent.Draw(_patternInfo, pr, _cameraDisplay);

                if (pr.Status == eFoundStatus.NotFound)
                    MessageBoxUtil.ShowMessageBoxError(Resources.StrTokens.MSG_E_PatternNotFound);
            }
        }

        public void UpdateAngleOfRoi(eGraRoiType graRoiType, object param)
        {
            if (graRoiType == eGraRoiType.FindRoi)
            {
                // Only find-region events are handled. The angle is rounded to one decimal with
                // Math.Round's default rounding to even, so 12.25 becomes 12.2. The nested change
                // raises nothing by itself, so RunParam is announced as changed to refresh the
                // bound fields.
                RunParam.FindROI.Angle.Degree = Math.Round((double)param, 1);

                NotifyPropertyChanged(nameof(RunParam));
            }
        }
    }
}
