/*
 * Edits line-finder settings for a main pattern and its sub-patterns, and keeps a camera display
 * in step with them. The constructor stores the agent, pattern info, display and FOV, and Update
 * loads the registration state, run parameters and fixture list, then clears the display. A
 * PATTERN_EDITTING subscription lets UpdateIdx switch RunParam to the clicked entry. SetFindROI
 * draws one ROI per sub id and fills _roiLabels, and Save reads those labels back into each
 * pattern's parameters before saving and redrawing. The remaining commands copy, create, delete,
 * set light, open the preprocessing window and run a find, and UpdateAngleOfRoi writes FindRoi
 * angles into RunParam.
 */
using Aurora.Api;
using Aurora.Api.DataType;
using Aurora.View;
using Aurora.View.Common;
using Matrox.MatroxImagingLibrary;
using MilBase;
using MilCommon;
using MilDevice;
using MilDeviceUI;
using MilEnv;
using MilFinder;
using MilPattern;
using MilPrim;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using VisionCommon;
using VisionCommon.Helpers;
using VisionCommon.Input;
using VisionCommon.Pattern.LightParam;
using VisionCommonUI.Resources;
using VisionCommonUI.Setting.PatternSetting.Interface;
using VisionCommon.PatternFinderImpl;
using VisionCommonUI;
using Application = System.Windows.Application;
using Pattern = MilPattern.Pattern;
using Point = System.Windows.Point;

namespace MilUI
{
    public class LineSettingAllViewModel : NotifyPropertyChangedBase, IGraEventSubscriber
    {
        /// <summary>
        /// Whether a pattern exists at _patternInfo's index, set by InitRegistered and again by
        /// UpdateControlButtons.
        /// </summary>
        private bool _isPatternRegistered;
        /// <summary>
        /// True only for a sub-pattern that is registered, and kept in step by
        /// UpdateControlButtons.
        /// </summary>
        private bool _isSubPatternRegistered;
        /// <summary>
        /// True only for a sub-pattern that is not registered yet, so at most one of the two
        /// sub-pattern flags is true.
        /// </summary>
        private bool _isSubPatternNotRegistered;
        private PatternInfo _patternInfo;
        private LineFinderRunParam _runParam;
        /// <summary>
        /// The sub id from the last PATTERN_EDITTING event, held as text and set only by UpdateIdx.
        /// </summary>
        private string _idx;

        Logger _logger = new Logger("LineSettingViewModel");
        /// <summary>
        /// The pattern indexes that GetFixturePatternIndexListForFov returns for this pattern's
        /// FOV.
        /// </summary>
        private IEnumerable<int> _fixturePatterns;

        private PatternAgentBase _patternAgent;
        private CameraDisplay _cameraDisplay;

        private FovInfo _fovInfo;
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
        /// Fixed in the constructor from the pattern index. It is a plain property, so a later
        /// change raises no notification and leaves the sub-pattern flags stale until
        /// UpdateControlButtons runs.
        /// </summary>
        public bool IsSubPattern { get; set; }
        /// <summary>
        /// Each list holds every value of its enum, in declaration order.
        /// </summary>
        public IEnumerable<eModelType> ModelTypeItems { get; } = Enum.GetValues(typeof(eModelType)).Cast<eModelType>();
        public IEnumerable<eMilSpeed> SpeedItems { get; } = Enum.GetValues(typeof(eMilSpeed)).Cast<eMilSpeed>();
        public IEnumerable<eMilDetailLevel> DetailLevelItems { get; } = Enum.GetValues(typeof(eMilDetailLevel)).Cast<eMilDetailLevel>();
        public IEnumerable<eMilAccuracy> AccuracyItems { get; } = Enum.GetValues(typeof(eMilAccuracy)).Cast<eMilAccuracy>();
        public bool IsPatternRegistered { get => _isPatternRegistered; set => SetProperty(ref _isPatternRegistered, value); }
        public bool IsSubPatternRegistered
        {
            get => _isSubPatternRegistered;
            set => SetProperty(ref _isSubPatternRegistered, value);
        }
        public bool IsSubPatternNotRegistered
        {
            get => _isSubPatternNotRegistered;
            set => SetProperty(ref _isSubPatternNotRegistered, value);
        }

        public PatternInfo PatternInfo { get => _patternInfo; set => SetProperty(ref _patternInfo, value); }
        /// <summary>
        /// Replaced as a whole by InitRunParam and UpdateIdx. Edits to its nested members notify
        /// nothing, which is why UpdateAngleOfRoi raises "RunParam" by name.
        /// </summary>
        public LineFinderRunParam RunParam { get => _runParam; set => SetProperty(ref _runParam, value); }

        public string IDX { get => _idx; set => SetProperty(ref _idx, value); }

        public IEnumerable<int> FixturePatterns { get => _fixturePatterns; set => SetProperty(ref _fixturePatterns, value); }

        /// <summary>
        /// The open preprocessing window, or null. OnWindowClosed sets it back to null, so
        /// SetPreProc can open a new one next time.
        /// </summary>
        Window _childWindow = null;
        /// <summary>
        /// The PATTERN_EDITTING subscription, which VisibleChanged disposes and replaces.
        /// </summary>
        IDisposable _eventDisposable;

        /// <summary>
        /// All fields are assigned before Update because Update reads the agent, the pattern info
        /// and the display.
        /// </summary>
        public LineSettingAllViewModel(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milcameraDisplay, FovInfo fovInfo)
        {
            _patternAgent = patternAgent;
            _patternInfo = patternInfo;

            _cameraDisplay = milcameraDisplay;

            _fovInfo = fovInfo;

            // Must run before Update, whose UpdateControlButtons reads IsSubPattern to set the two
            // sub-pattern flags.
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

            // Runs before the subscription below, so state is loaded before any PATTERN_EDITTING
            // event can reach UpdateIdx.
            Update();

            // The PATTERN_EDITTING event carries, in Param, the sub id of the clicked ROI. Hiding
            // the view disposes the subscription and showing it subscribes again.
            _eventDisposable = VisionEnv.AuroraEnv.EventObservable.AsObservable(VisionEventId.PATTERN_EDITTING).Subscribe(eventMessage => UpdateIdx(eventMessage));
        }

        /// <summary>
        /// Param is taken as the sub id of an entry in main patterns followed by sub-patterns: 0
        /// selects the main pattern and 2 selects sub-pattern 2. The existence check is made on
        /// _patternInfo's index, not on the selected entry.
        /// </summary>
        object UpdateIdx(EventMessage eventMessage)
        {
            // A null Param converts to 0 and so selects the main pattern. A non-numeric string
            // throws a FormatException.
            int idx = Convert.ToInt32(eventMessage.Param);
            IDX = idx.ToString();

            // Main patterns with this pattern's id come ahead of sub-patterns. Because List.Find
            // returns the first match, a sub id shared by both resolves to the main entry.
            var mainPatternList = _patternAgent.GetMainPatterns(_patternInfo).Where(x => x.GetPatternId() == _patternInfo.GetPatternId());
            var subPatternList = _patternAgent.GetSubPatterns(_patternInfo);
            List<PatternInfo> patternInfoList = new List<PatternInfo>();
            patternInfoList.AddRange(mainPatternList);
            patternInfoList.AddRange(subPatternList);
            if (_patternAgent.IsPatternExist(_patternInfo.GetPatternIndex()))
            {
                // Null when no entry has sub id idx.
                PatternInfo selected = patternInfoList.Find(x => x.GetPatternSubId() == idx);
                // The 'as' cast yields null when the stored parameters are not a
                // LineFinderRunParam.
                RunParam = _patternAgent.GetRunParam(selected) as LineFinderRunParam;
                // Registers this object for the selected entry, the same entry whose RunParam
                // UpdateAngleOfRoi edits.
                _cameraDisplay.SetGraEventSubscriber(selected, this);
            }
            else
            {
                // A default parameter set that is shown only; nothing is written to the agent.
                RunParam = new LineFinderRunParam();
            }


            return null;
        }

        /// <summary>
        /// Order matters: InitRegistered sets IsPatternRegistered before UpdateControlButtons
        /// recomputes the sub-pattern flags from it.
        /// </summary>
        private void Update()
        {
            InitRegistered();
            InitRunParam();
            InitFixturePatterns();
            UpdateControlButtons(IsPatternRegistered);
            // Removes every graphic, including ROIs and results left by an earlier view.
            _cameraDisplay.ClearAllGraphics();
        }
        public void InitRegistered()
        {
            IsPatternRegistered = _patternAgent.IsPatternExist(_patternInfo.GetPatternIndex());
        }

        public void InitRunParam()
        {
            // Falls back to a default LineFinderRunParam when nothing is registered, so RunParam
            // is null only if the stored parameters are of another type.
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
        /// For a main pattern both sub-pattern flags are always false. For a sub-pattern that is
        /// not registered, the three flags come out as false, false and true.
        /// </summary>
        private void UpdateControlButtons(bool isPatternRegistered)
        {
            IsPatternRegistered = isPatternRegistered;
            IsSubPatternRegistered = IsSubPattern && isPatternRegistered;
            IsSubPatternNotRegistered = IsSubPattern && !isPatternRegistered;
        }

        /// <summary>
        /// obj must be a boxed bool. Hiding closes the preprocessing window, clears find and
        /// measure graphics, removes the multi-ROIs with their changed event and disposes the
        /// PATTERN_EDITTING subscription. Showing clears previous find and measure results and
        /// subscribes again.
        /// </summary>
        private void VisibleChanged(object obj)
        {
            bool visible = (bool)obj;
            if (visible == false)
            {
                // Closes the preprocessing window first. Its Closed handler then nulls
                // _childWindow.
                CloseChildWindow();
                ClosingWindow();

                _cameraDisplay.ClearMeasureGraphics();
                _cameraDisplay.RemoveMultiRoiChangedEvent();
                // The multi-ROI graphics are gone, so their labels are dropped with them.
                _roiLabels = null;
                // The field is not nulled here. The show branch disposes it again before
                // subscribing, so showing without a prior hide never leaves two subscriptions.
                _eventDisposable?.Dispose();
            }
            else
            {
                _cameraDisplay.ClearFindGraphics();
                _cameraDisplay.ClearMeasureGraphics();
                _eventDisposable?.Dispose();
                _eventDisposable = VisionEnv.AuroraEnv.EventObservable.AsObservable(VisionEventId.PATTERN_EDITTING).Subscribe(eventMessage => UpdateIdx(eventMessage));
            }
        }

        private void Copy(object obj)
        {
            // On any answer but Yes, nothing is copied.
            var result = MessageBoxUtil.ShowMessageBoxQuestion(StrTokens.MSG_Q_CopyPatternZero);
            if (result == MessageBoxResult.Yes)
            {
                // When no main pattern is found, src is null and the copy is skipped without a
                // message.
                var src = _patternAgent.GetMainPatternInfo(_patternInfo.GetPatternIndex());

                // The && short-circuits, so CopyPattern runs only when there is a source. A failed
                // copy shows no message and changes no state.
                if (src != null && _patternAgent.CopyPattern(src.GetPatternIndex(), _patternInfo.GetPatternIndex()) == eError_V.eNO_ERROR)
                {
                    InitRunParam();
                    InitFixturePatterns();
                    // Registration is set true directly rather than asked of the agent again.
                    UpdateControlButtons(true);
                    MessageBoxUtil.ShowMessageBoxOk(StrTokens.MSG_O_CopyCompleted);
                }
            }
        }

        private void Create(object obj)
        {
            // Does nothing when a pattern already exists at the index. A failed Create or Save
            // shows no message and leaves RunParam and the flags unchanged.
            if (!_patternAgent.IsPatternExist(_patternInfo.GetPatternIndex()))
            {
                // PatternInfo and _patternInfo read the same backing field.
                if (_patternAgent.Create(PatternInfo) == eError_V.eNO_ERROR)
                {
                    if (_patternAgent.Save(PatternInfo) == eError_V.eNO_ERROR)
                    {
                        InitRunParam();
                        InitFixturePatterns();
                        UpdateControlButtons(true);
                        MessageBoxUtil.ShowMessageBoxOk(StrTokens.MSG_O_RegisterCompleted);
                    }
                }
            }
        }

        private void Save(object obj)
        {
            // Calls the parameterless Save, which also redraws the ROIs before the message box
            // appears.
            if (Save())
            {
                MessageBoxUtil.ShowMessageBoxOk(StrTokens.MSG_O_SaveCompleted);
            }
            else
            {
                MessageBoxUtil.ShowMessageBoxError(StrTokens.MSG_E_SaveFailed);
            }
        }
        /// <summary>
        /// Writes the ROIs currently on the display back into the run parameters of every main and
        /// sub-pattern, then saves each one. The entry of _roiLabels under a pattern's sub id, filled
        /// by AddFindMultiRoi in SetFindROI, is read as its ROI; a pattern with no entry (none drawn
        /// yet, or created after) keeps its stored ROI. Every pattern is saved even after a
        /// failure; true only when all were set and saved.
        /// </summary>
        public bool Save()
        {
            // Starts true and is AND-ed with every result, so one failure makes the result false.
            // With no patterns at all it stays true.
            bool saved = true;
            var mainPatternList = _patternAgent.GetMainPatterns(_patternInfo).Where(x => x.GetPatternId() == _patternInfo.GetPatternId());
            var subPatternList = _patternAgent.GetSubPatterns(_patternInfo);
            List<PatternInfo> patternInfoList = new List<PatternInfo>();
            patternInfoList.AddRange(mainPatternList);
            patternInfoList.AddRange(subPatternList);

            for (int i = 0; i < patternInfoList.Count; i++)
            {
                // The 'as' cast yields null when the stored parameters are not a
                // LineFinderRunParam.
                var runParam = _patternAgent.GetRunParam(patternInfoList[i]) as LineFinderRunParam;

                if (_roiLabels != null && _roiLabels.TryGetValue(patternInfoList[i].GetPatternSubId(), out MIL_INT roiLabel))
                {
                    runParam.FindROI = _cameraDisplay.GetFindRoi(roiLabel).Clone() as ROI;
                }

                // The non-short-circuit &= evaluates its right side every time, so SetRunParam and
                // Save both run for each pattern even after an earlier failure.
                saved &= _patternAgent.SetRunParam(patternInfoList[i], runParam) == eError_V.eNO_ERROR;

                saved &= _patternAgent.Save(patternInfoList[i]) == eError_V.eNO_ERROR;
            }

            // Redraws the ROIs from the saved parameters and refills _roiLabels.
            SetFindROI(null);
            return saved;
        }
        /// <summary>
        /// Closes the preprocessing window, clears the find graphics, and closes obj only if it is
        /// a Window. Unsaved ROI edits are not written back.
        /// </summary>
        private void Cancel(object obj)
        {
            CloseChildWindow();
            ClosingWindow();
            CloseWindow(obj);
        }

        /// <summary>
        /// Removes only the pattern at _patternInfo's index. RunParam and FixturePatterns keep
        /// their loaded values, and only the button flags change on success.
        /// </summary>
        private void Delete(object obj)
        {
            var result = MessageBoxUtil.ShowMessageBoxQuestion(StrTokens.MSG_Q_Delete);
            if (result == MessageBoxResult.Yes)
            {
                if (_patternAgent.IsPatternExist(_patternInfo.GetPatternIndex()))
                {
                    if (_patternAgent.Remove(_patternInfo) == eError_V.eNO_ERROR)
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
            Window window = obj as Window;
            if (window != null)
            {
                window.Close();
            }
        }

        private void CloseChildWindow()
        {
            // The field is not cleared here. Close raises Closed, and OnWindowClosed sets it to
            // null.
            if (_childWindow != null)
            {
                _childWindow.Close();
            }
        }

        private void SetLight(object obj)
        {
            PatternLightWindowManager.ShowLightSettingWindow(_fovInfo, _patternInfo);
        }
        /// <summary>
        /// Keeps at most one preprocessing window. A second call restores and repositions the open
        /// window instead of creating another.
        /// </summary>
        private void SetPreProc(object obj)
        {
            if (_childWindow == null)
            {
                _childWindow = new PreProcessingWindow(_patternInfo, _cameraDisplay);
                (_childWindow as IPatternSettingWindow).ResetPosition();
                // Hooked before Show, so closing by any route resets _childWindow.
                _childWindow.Closed += OnWindowClosed;
                // With the main window as owner, the child stays above it and closes when it
                // closes.
                _childWindow.Owner = Application.Current.MainWindow;
                _childWindow.Show();
            }
            else
            {
                ResetWindow();
            }
        }
        private void ResetWindow()
        {
            // A minimized window is restored first so that the repositioning is visible.
            if (_childWindow.WindowState == WindowState.Minimized)
            {
                _childWindow.WindowState = WindowState.Normal;
            }

            (_childWindow as IPatternSettingWindow).ResetPosition();
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            _childWindow = null;
        }

        /// <summary>
        /// Filled by AddFindMultiRoi in SetFindROI, keyed by sub id. Null before the first call and
        /// after the view is hidden.
        /// </summary>
        Dictionary<int, MIL_INT> _roiLabels;
        /// <summary>
        /// Draws the ROI of the main pattern with this pattern's id, plus the ROIs of all
        /// sub-patterns, each labelled and numbered with its sub id, as Save and UpdateIdx read it.
        /// Does nothing when the display has no image.
        /// </summary>
        private void SetFindROI(object obj)
        {
            // The display is told the current pattern before its graphics are rebuilt.
            _cameraDisplay.SetCurrentPatternInfo(_patternInfo);
            // Clears every graphic, so text and ROIs from an earlier call are gone before
            // _roiLabels is replaced.
            _cameraDisplay.ClearAllGraphics();
            MIL_ID img = _cameraDisplay.GetImage();
            if (img != MIL.M_NULL)
            {
                ImageSize imageSize = MilEnvironment.GetImageSize(img);
                List<( int , ROI)> rois = new List<( int , ROI)>();

                // Only the first main pattern with this id is drawn, whereas Save and UpdateIdx
                // take every match.
                var mainPattern = _patternAgent.GetMainPatterns(_patternInfo).Where(x => x.GetPatternId() == _patternInfo.GetPatternId()).FirstOrDefault();

                var subPatternList = _patternAgent.GetSubPatterns(_patternInfo);
                List<PatternInfo> patternInfoList = new List<PatternInfo>();
                if (mainPattern != null)
                {
                    patternInfoList.Add(mainPattern);
                }
                patternInfoList.AddRange(subPatternList);

                foreach (var item in patternInfoList)
                {
                    var runParam = _patternAgent.GetRunParam(item) as LineFinderRunParam;
                    var roi = GetFindROIFromRunParam(imageSize, runParam);
                    // Each label is drawn 45 pixels right of and 45 pixels above its ROI's
                    // left-top corner. For a left-top of (200, 300), the text lands at (245, 255).
                    List<string> strs = new List<string>();
                    strs.Add($"{item.GetPatternSubId()}");
                    rois.Add((item.GetPatternSubId(), roi));
                    _cameraDisplay.AddTextList(GraphicColors.SkyBlue, new ImagePoint(roi.LeftTop.X + 45, roi.LeftTop.Y - 45), strs);
                }
                // Reached only when an image exists. Without an image, _roiLabels keeps its
                // earlier value.
                _cameraDisplay.AddFindMultiRoi(rois, out _roiLabels, true);
            }
        }

        private ROI GetFindROIFromRunParam(ImageSize imageSize, LineFinderRunParam runParam)
        {
            // The stored ROI is used only when its width and height are positive and strictly
            // below the image's, so on a 1000 x 800 image a width of 1000 is rejected. Otherwise
            // the fallback below is built from point (500, 400) with sizes 100 and 300 and angle
            // 0.
            if (0 < runParam.FindROI.Width && runParam.FindROI.Width < imageSize.Width && 0 < runParam.FindROI.Height && runParam.FindROI.Height < imageSize.Height)
            {
                return runParam.FindROI.Clone() as ROI;
            }
            else
                return new ROI(new ImagePoint(imageSize.Width * 0.5, imageSize.Height * 0.5), 100, 300, Angle.CreateWithDegree(0));
        }

        /// <summary>
        /// Passes the angle straight to the display without changing RunParam.
        /// </summary>
        public void UpdateAngleOfFindRoi(double roiAngle)
        {
            _cameraDisplay.UpdateAngleOfFindRoi(roiAngle);
        }
        private void FindPattern(object obj)
        {
            // An inactive pattern is refused before the display is touched.
            if (_patternInfo.IsActivated == false)
            {
                MessageBoxUtil.ShowMessageBoxError(StrTokens.MSG_E_PatternNotActivated);
                return;
            }
            if (_cameraDisplay != null)
            {
                MIL_ID image = _cameraDisplay.GetImage();

                PatternResult patternResult;

                // Earlier find and measure results are cleared, so only this run's output is
                // shown.
                _cameraDisplay.ClearFindGraphics();
                _cameraDisplay.ClearMeasureGraphics();

                patternResult = _patternAgent.Find(_patternInfo, image, _cameraDisplay);
                // The result is drawn whatever its status, and a not-found result is reported only
                // afterwards.
                _patternAgent.Draw(_patternInfo, patternResult, _cameraDisplay);
                if (patternResult.Status == eFoundStatus.ePATTERN_NOT_FOUND)
                {
                    MessageBoxUtil.ShowMessageBoxError(StrTokens.MSG_E_PatternNotFound);
                }
            }
        }

        /// <summary>
        /// Only FindRoi is handled, and param must be a boxed double. The angle is rounded to 0.1
        /// degree, so 12.34 becomes 12.3. "RunParam" is raised because changing the nested angle
        /// notifies nothing by itself.
        /// </summary>
        public void UpdateAngleOfRoi(eGraRoiType graRoiType, object param)
        {
            switch (graRoiType)
            {
                case eGraRoiType.FindRoi:
                    RunParam.FindROI.Angle.Degree = Math.Round((double)param, 1);
                    NotifyPropertyChanged("RunParam");
                    break;
            }
        }
    }
}
