/*
 * Drives the settings page of one shape model pattern. At construction it loads from the
 * PatternAgentBase whether the pattern exists, its train and run parameters and its fixture
 * pattern list, then derives the button flags. Commands hand user actions back to the agent (copy
 * from the main pattern, create, save, delete, train, find) and report the return codes in message
 * boxes, refreshing the flags through UpdateControlButtons. One child window at a time, either
 * preprocessing or shape setting, is kept in _childWindow, and its Closed handler clears the field
 * and the train graphics. A find ROI drawn on the camera display is copied into RunParam before
 * saving or finding.
 */
using Aurora.View;
using Matrox.MatroxImagingLibrary;
using MilCommon;
using MilPattern;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using VisionCommon;
using VisionCommonUI;
using VisionCommonUI.Resources;
using AuroraDataType = Aurora.Api.DataType;
using Aurora.Api;

namespace MilUI
{
    public class ShapeModelSettingViewModel : NotifyPropertyChangedBase
    {
        private Logger _logger = new Logger("ShapeModelSettingViewModel");
        private bool _isPatternRegistered;       
        private bool _isSubPatternRegistered;
        /// <summary>
        /// Kept as its own flag beside IsSubPatternRegistered so the view can bind each state
        /// directly; both are set together in UpdateControlButtons.
        /// </summary>
        private bool _isSubPatternNotRegistered;
        private bool _isQuickFind;
        private PatternInfo _patternInfo;
        private ShapeModelFinderTrainParam _trainParam;
        private ModelFinderRunParam _runParam;
        /// <summary>
        /// Fixture pattern indexes the agent returns for this pattern's FOV; reloaded after a
        /// create or copy.
        /// </summary>
        IEnumerable<int> _fixturePatterns;
        PatternAgentBase _patternAgent;
        CameraDisplay _cameraDisplay;
        FovInfo _fovInfo;

        public ICommand CMD_VisibleChanged { get; }
        public ICommand CMD_Copy { get; }
        public ICommand CMD_Create { get; }
        public ICommand CMD_Save { get; }
        public ICommand CMD_Cancel { get; }
        public ICommand CMD_Delete { get; }
        public ICommand CMD_SetModelType { get; }
        public ICommand CMD_SetLight { get; }
        public ICommand CMD_SetPreProc { get; }
        public ICommand CMD_TrainPattern { get; }
        public ICommand CMD_SetFindROI { get; }
        public ICommand CMD_FindPattern { get; }

        /// <summary>
        /// A fixed list of six model types, unlike the lists below, which take every member of
        /// their enum through Enum.GetValues.
        /// </summary>
        public IEnumerable<MilCommon.eModelType> ModelTypeItems { get; } = new List<MilCommon.eModelType>()
        {
            MilCommon.eModelType.NORMALIZED_GREYSCALE,
            MilCommon.eModelType.UNSIGNED,
            MilCommon.eModelType.NORMALIZED_UNSIGNED,
            MilCommon.eModelType.NON_LINEAR,
            MilCommon.eModelType.ANTI_ALIASED,
            MilCommon.eModelType.COLOR
        };
        public IEnumerable<MilCommon.eMilSpeed> SpeedItems { get; } = Enum.GetValues(typeof(MilCommon.eMilSpeed)).Cast<MilCommon.eMilSpeed>();

        public IEnumerable<MilCommon.eMilDetailLevel> DetailLevelItems { get; } = Enum.GetValues(typeof(MilCommon.eMilDetailLevel)).Cast<MilCommon.eMilDetailLevel>();

        public IEnumerable<MilCommon.eMilAccuracy> AccuracyItems { get; } = Enum.GetValues(typeof(MilCommon.eMilAccuracy)).Cast<MilCommon.eMilAccuracy>();
        public IEnumerable<MilCommon.eMilPolarity> PolarityItems { get; } = Enum.GetValues(typeof(MilCommon.eMilPolarity)).Cast<MilCommon.eMilPolarity>();

        //properties
        public bool IsSubPattern { get; set; }
        public bool IsPatternRegistered
        {
            get => _isPatternRegistered;
            set => SetProperty(ref _isPatternRegistered, value);
        }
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
        public bool IsQuickFind
        {
            get => _isQuickFind;
            set => SetProperty(ref _isQuickFind, value);
        }

        public PatternInfo PatternInfo
        {
            get => _patternInfo;
            set => SetProperty(ref _patternInfo, value);
        }
        public ShapeModelFinderTrainParam TrainParam
        {
            get => _trainParam;
            set => SetProperty(ref _trainParam, value);
        }
        public ModelFinderRunParam RunParam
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
        /// Holds at most one child window, with null meaning none is open. SetPreProc and
        /// SetModelType share it, so asking for either while one is open only restores and
        /// repositions the open one.
        /// </summary>
        Window _childWindow = null;

        public ShapeModelSettingViewModel(PatternAgentBase patternAgent, PatternInfo patternInfo, ICameraDisplay cameraDisplay, FovInfo fovInfo)
        {
            _patternAgent = patternAgent;
            _patternInfo = patternInfo;
            // The as cast gives null for any other ICameraDisplay implementation; TrainPattern and
            // FindPattern do nothing in that case.
            _cameraDisplay = cameraDisplay as CameraDisplay;            
            _fovInfo = fovInfo;

            // IsSubPattern must be known before UpdateControlButtons runs at the end of the
            // constructor.
            IsSubPattern = PatternConstants.IsSubPattern(_patternInfo.GetPatternIndex());
            IsQuickFind = _patternInfo.IsQuickFind;

            CMD_VisibleChanged = new DelegateCommand(VisibleChanged);
            CMD_Copy = new DelegateCommand(Copy);
            CMD_Create = new DelegateCommand(Create);
            CMD_Save = new DelegateCommand(Save);
            CMD_Cancel = new DelegateCommand(Cancel);
            CMD_Delete = new DelegateCommand(Delete);
            CMD_SetLight = new DelegateCommand(SetLight);
            CMD_SetPreProc = new DelegateCommand(SetPreProc);
            CMD_SetModelType = new DelegateCommand(SetModelType);
            CMD_TrainPattern = new DelegateCommand(TrainPattern);
            CMD_SetFindROI = new DelegateCommand(SetFindROI);
            CMD_FindPattern = new DelegateCommand(FindPattern);

            // Both parameter loads ask the agent whether the pattern exists and fall back to new
            // parameters when it does not.
            InitRegistered();
            InitTrainParam();
            InitRunParam();
            InitFixturePatterns();
            // For a sub pattern that is not registered this gives IsSubPatternRegistered false and
            // IsSubPatternNotRegistered true; for a main pattern both sub flags are false.
            UpdateControlButtons(IsPatternRegistered);
        }

        public void InitRegistered()
        {
            IsPatternRegistered = _patternAgent.IsPatternExist(_patternInfo.GetPatternIndex());
        }

        public void InitTrainParam()
        {
            if (_patternAgent.IsPatternExist(_patternInfo.GetPatternIndex()))
                TrainParam = _patternAgent.GetTrainParam(_patternInfo) as ShapeModelFinderTrainParam;
            else
                TrainParam = new ShapeModelFinderTrainParam();
        }

        public void InitRunParam()
        {
            if (_patternAgent.IsPatternExist(_patternInfo.GetPatternIndex()))
                RunParam = _patternAgent.GetRunParam(_patternInfo) as ModelFinderRunParam;
            else
                RunParam = new ModelFinderRunParam();
        }

        public void InitFixturePatterns()
        {
            FixturePatterns = _patternAgent.GetFixturePatternIndexListForFov(_patternInfo);
        }

        /// <summary>
        /// Callers pass the new state only after the agent call has returned R_OK, so the flags
        /// follow the stored state.
        /// </summary>
        private void UpdateControlButtons(bool isPatternRegistered)
        {
            IsPatternRegistered = isPatternRegistered;
            IsSubPatternRegistered = IsSubPattern && isPatternRegistered;
            IsSubPatternNotRegistered = IsSubPattern && !isPatternRegistered;
        }

        private void VisibleChanged(object obj)
        {
            bool isVisible = (bool)obj;
            // Hiding the view closes the child window and clears the find graphics; showing it
            // again does nothing.
            if (!isVisible)
            {
                CloseChildWindow();
                ClosingWindow();
            }
        }      

        private void Copy(object obj)
        {
            MessageBoxResult result = MessageBoxUtil.ShowMessageBoxQuestion(StrTokens.MSG_Q_CopyPatternZero);
            if (result == MessageBoxResult.Yes)
            {
                // Copies from the main pattern of this index into this pattern, then reloads its
                // train and run parameters and fixtures.
                PatternInfo mainPatternInfo = _patternAgent.GetMainPatternInfo(_patternInfo.GetPatternIndex());
                // Both the main pattern lookup and the copy must succeed; otherwise nothing is
                // reloaded and no message is shown.
                if (mainPatternInfo != null && _patternAgent.CopyPattern(mainPatternInfo.GetPatternIndex(), _patternInfo.GetPatternIndex()) == (int)eRetCode.R_OK) {
                    InitTrainParam();
                    InitRunParam();
                    InitFixturePatterns();

                    UpdateControlButtons(true);

                    MessageBoxUtil.ShowMessageBoxOk(StrTokens.MSG_O_CopyCompleted);
                }
            }
        }

        private void Create(object obj)
        {
            // Create and Save must each return R_OK before anything is reloaded or reported; a
            // failed step shows no message.
            if (!_patternAgent.IsPatternExist(_patternInfo.GetPatternIndex()))
            {
                if (_patternAgent.Create(_patternInfo) == (int)eRetCode.R_OK)
                {
                    if(_patternAgent.Save(_patternInfo) == (int)eRetCode.R_OK)
                    {
                        // After the save, the run parameter and fixtures are read back from the
                        // agent rather than kept from this view model.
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
            if(_cameraDisplay.HasFindRoi())
            {
                // A find ROI drawn on the display replaces the one in RunParam; the clone keeps
                // later edits on the display out of the stored parameter.
                RunParam.SetFindROI(_cameraDisplay.GetFindRoi().Clone() as ROI);
            }
            // SetRunParam runs before Save, and Save runs whatever SetRunParam returned; either
            // failing gives the same error message.
            bool isSet = _patternAgent.SetRunParam(_patternInfo, RunParam) == (int)eRetCode.R_OK;
            if (_patternAgent.Save(_patternInfo) != (int)eRetCode.R_OK || !isSet)
            {
                MessageBoxUtil.ShowMessageBoxError(StrTokens.MSG_E_SaveFailed);
                return;
            }

            MessageBoxUtil.ShowMessageBoxOk(StrTokens.MSG_O_SaveCompleted);
        }

        private void Cancel(object obj)
        {
            // The same cleanup as hiding the view, then the window passed as the command parameter
            // is closed.
            CloseChildWindow();
            ClosingWindow();
            CloseWindow(obj);
        }

        private void Delete(object obj)
        {
            MessageBoxResult result = MessageBoxUtil.ShowMessageBoxQuestion(StrTokens.MSG_Q_Delete);
            if (result == MessageBoxResult.Yes)
            {
                if (_patternAgent.IsPatternExist(_patternInfo.GetPatternIndex()))
                {
                    if (_patternAgent.Remove(_patternInfo) == (int)eRetCode.R_OK)
                    {
                        // On success only the button flags change; TrainParam and RunParam keep
                        // the values loaded earlier.
                        UpdateControlButtons(false);
                    }
                }
            }
        }
        
        private void ClosingWindow()
        {
            _cameraDisplay.ClearFindGraphics(eGraphicToClear.ALL);
        }

        private void CloseWindow(object obj)
        {
            // The command parameter must be the Window itself; any other object leaves the window
            // open.
            Window window = obj as Window;
            window?.Close();
        }
        private void CloseChildWindow()
        {
            _childWindow?.Close();
        }

        private void SetLight(object obj)
        {
            PatternLightWindowManager.ShowLightSettingWindow(_fovInfo, _patternInfo);
        }

        private void SetPreProc(object obj)
        {
            if (_childWindow == null)
            {
                // The new child window is repositioned, hooked to OnWindowClosed, owned by the
                // application's main window and shown modeless.
                _childWindow = new PreProcessingWindow(_patternInfo, _cameraDisplay);
                ((IPatternSettingWindow)_childWindow).ResetPosition();
                _childWindow.Closed += OnWindowClosed;
                _childWindow.Owner = Application.Current.MainWindow;
                _childWindow.Show();
            }
            else
            {
                ResetWindow();
            }
        }

        private void SetModelType(object obj)
        {
            if (_childWindow == null)
            {
                // The shape setting window gets the TrainParam object of this view model, not a
                // copy.
                _childWindow = new ShapeSettingWindow(TrainParam, _cameraDisplay);
                ((IPatternSettingWindow)_childWindow).ResetPosition();
                _childWindow.Closed += OnWindowClosed;
                _childWindow.Owner = Application.Current.MainWindow;
                _childWindow.Show();
            }
            else
            {
                ResetWindow();
            }
        }

        private void TrainPattern(object obj)
        {
            if (_cameraDisplay != null)
            {
                // Train graphics are cleared before training; success and failure are each
                // reported in a message box.
                _cameraDisplay.ClearTrainGraphics(eGraphicToClear.ALL);

                if (_patternAgent.Train(_patternInfo, TrainParam) == (int)eRetCode.R_OK)
                {
                    MessageBoxUtil.ShowMessageBoxOk(StrTokens.MSG_O_TrainCompleted);
                }
                else
                {
                    MessageBoxUtil.ShowMessageBoxError(StrTokens.MSG_E_TrainFailed);
                }
            }
        }

        private void ResetWindow()
        {
            // A minimized child window is restored first so the new position shows.
            if (_childWindow.WindowState == WindowState.Minimized)
            {
                _childWindow.WindowState = WindowState.Normal;
            }
            ((IPatternSettingWindow)_childWindow).ResetPosition();            
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            // Clearing the field lets the next SetPreProc or SetModelType open a new window.
            _childWindow = null;
            _cameraDisplay.ClearTrainGraphics(eGraphicToClear.ALL);
        }
        private void SetFindROI(object obj)
        {
            MIL_ID milImageId = _cameraDisplay.GetImage();
            if (milImageId != MIL.M_NULL)
            {
                AuroraDataType.ImageSize imageSize = MilEnvironment.GetImageSize(milImageId);
                // The ROI from RunParam is used when it is valid for this image size; otherwise
                // RoiUtil supplies a default ROI. Nothing is drawn when the display has no image.
                ROI findRoi = GetFindROIFromRunParam(imageSize, RunParam);
                _cameraDisplay.AddFindRoi(findRoi, false, VisionCommon.eColor.DARK_YELLOW);
            }
        }
        private ROI GetFindROIFromRunParam(AuroraDataType.ImageSize imageSize, ModelFinderRunParam runParam)
        {
            if (runParam.IsValidFindRoi(imageSize))
            {
                return runParam.GetFindRoi();
            }
            else
                return RoiUtil.GetDefaultFindRoi(imageSize);
        }
        private void FindPattern(object obj)
        {
            // An inactive pattern is rejected before the display is touched.
            if (_patternInfo.IsActivated == false)
            {
                MessageBoxUtil.ShowMessageBoxError(StrTokens.MSG_E_PatternNotActivated);
                return;
            }

            if (_cameraDisplay != null)
            {
                MIL_ID milImageId = _cameraDisplay.GetImage();
                PatternResult patternResult;

                if (_cameraDisplay.HasFindRoi())
                {
                    RunParam.SetFindROI(_cameraDisplay.GetFindRoi().Clone() as ROI);
                }

                _cameraDisplay.ClearTrainGraphics(eGraphicToClear.ALL);
                _cameraDisplay.ClearFindGraphics(eGraphicToClear.ALL);
                _cameraDisplay.ClearMeasureGraphics(eGraphicToClear.ALL);

                // The run parameter, including any ROI just copied from the display, is passed to
                // the agent before Find, so Find searches with it.
                _patternAgent.SetRunParam(_patternInfo, RunParam);

                patternResult = _patternAgent.Find(_patternInfo, milImageId, null);
                // The result is drawn whatever its status; NOT_FOUND also shows an error message.
                _patternAgent.Draw(_patternInfo, patternResult, _cameraDisplay, false);

                if (patternResult.Status == eFoundStatus.NOT_FOUND)
                {
                    MessageBoxUtil.ShowMessageBoxError(StrTokens.MSG_E_PatternNotFound);
                }
            }
        }
    }
}
