/*
 * Drives the settings page for one image-model pattern, main or sub, on a shared camera display.
 * It tracks whether the pattern exists, whether a main pattern is trained and whether it is a sub
 * pattern, loads its run parameters and fixture pattern list, and exposes commands to create,
 * copy, train, find, save and delete it. Update runs on construction and each time the view
 * becomes visible; hiding the view closes any child window and clears train and find graphics. The
 * mask, pre-processing, sub-pattern mask and origin-sync tools share one child window slot. It
 * also registers itself with the display as the graphics event subscriber, so train ROI angle
 * changes arrive through UpdateAngleOfRoi.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Aurora.Api.DataType;
using Aurora.View;
using Matrox.MatroxImagingLibrary;
using MilCommon;
using MilPattern;
using VisionCommon;
using VisionCommonUI;
using VisionCommonUI.Resources;

namespace MilUI
{
    public class ImageModelSettingViewModel : NotifyPropertyChangedBase, IGraEventSubscriber
    {
        public ICommand CMD_VisibleChanged { get; }
        public ICommand CMD_CreateSubPatternWithMask { get; }
        public ICommand CMD_Copy { get; }
        public ICommand CMD_Create { get; }
        public ICommand CMD_Save { get; }
        public ICommand CMD_Cancel { get; }
        public ICommand CMD_Delete { get; }
        public ICommand CMD_SetLight { get; }
        public ICommand CMD_SetPreProc { get; }
        public ICommand CMD_SetTrainROI { get; }
        public ICommand CMD_TrainPattern { get; }
        public ICommand CMD_SetMask { get; }
        public ICommand CMD_SetFindROI { get; }
        public ICommand CMD_FindPattern { get; }
        public ICommand CMD_SyncTrainOrigin { get; }
        /// <summary>
        /// Fixed in the constructor from the pattern index and never changed afterwards.
        /// </summary>
        public bool IsSubPattern { get; set; }

        /// <summary>
        /// Follows the agent's IsPatternExist result after Update, and follows command outcomes
        /// after Copy, Create and Delete.
        /// </summary>
        bool _isPatternRegistered;
        public bool IsPatternRegistered { get => _isPatternRegistered; set => SetProperty(ref _isPatternRegistered, value); }

        bool _isMainPatternTrained;
        public bool IsMainPatternTrained { get => _isMainPatternTrained; set => SetProperty(ref _isMainPatternTrained, value); }

        /// <summary>
        /// UpdateControlButtons keeps this flag and IsSubPatternNotRegistered as opposites for a
        /// sub pattern; both are false for a main pattern.
        /// </summary>
        bool _isSubPatternRegistered;
        public bool IsSubPatternRegistered { get => _isSubPatternRegistered; set => SetProperty(ref _isSubPatternRegistered, value); }

        bool _isSubPatternNotRegistered;
        public bool IsSubPatternNotRegistered { get => _isSubPatternNotRegistered; set => SetProperty(ref _isSubPatternNotRegistered, value); }

        bool _isQuickFind;
        public bool IsQuickFind { get => _isQuickFind; set => SetProperty(ref _isQuickFind, value); }

        PatternInfo _patternInfo;
        public PatternInfo PatternInfo { get => _patternInfo; set => SetProperty(ref _patternInfo, value); }

        ImageModelFinderTrainParam _trainParam;
        public ImageModelFinderTrainParam TrainParam { get => _trainParam; set => SetProperty(ref _trainParam, value); }

        ModelFinderRunParam _runParam;
        public ModelFinderRunParam RunParam { get => _runParam; set => SetProperty(ref _runParam, value); }

        /// <summary>
        /// The fixture pattern indices that the agent reports for this pattern's FOV, refreshed in
        /// Update, Copy and Create.
        /// </summary>
        IEnumerable<int> _fixturePatterns;
        public IEnumerable<int> FixturePatterns { get => _fixturePatterns; set => SetProperty(ref _fixturePatterns, value); }

        PatternAgentBase _patternAgent;
        CameraDisplay _cameraDisplay;
        FovInfo _fovInfo;

        readonly Aurora.Api.Logger _logger = new Aurora.Api.Logger("ImageModelSettingVM");

        /// <summary>
        /// Every value of each enum, as listed by Enum.GetValues, which sorts them by underlying
        /// value.
        /// </summary>
        public IEnumerable<eMilSpeed> SpeedItems { get; } = Enum.GetValues(typeof(eMilSpeed)).Cast<eMilSpeed>();
        public IEnumerable<eMilDetailLevel> DetailLevelItems { get; } = Enum.GetValues(typeof(eMilDetailLevel)).Cast<eMilDetailLevel>();
        public IEnumerable<eMilAccuracy> AccuracyItems { get; } = Enum.GetValues(typeof(eMilAccuracy)).Cast<eMilAccuracy>();

        /// <summary>
        /// The only open child tool window, or null. OnWindowClosed resets it to null, so each
        /// opening command either creates a new window or restores and repositions the existing
        /// one.
        /// </summary>
        System.Windows.Window _childWindow = null;

        public ImageModelSettingViewModel(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milCameraDisplay, FovInfo fovInfo)
        {
            _patternAgent = patternAgent;
            _patternInfo = patternInfo;
            _cameraDisplay = milCameraDisplay;
            _fovInfo = fovInfo;

            // Sets IsSubPattern before Update, because UpdateControlButtons and
            // InitIsMainPatternTrained read it.
            IsSubPattern = PatternConstants.IsSubPattern(_patternInfo.GetPatternIndex());
            IsQuickFind = _patternInfo.IsQuickFind;

            CMD_VisibleChanged = new DelegateCommand(VisibleChanged);
            CMD_CreateSubPatternWithMask = new DelegateCommand(CreateSubPatternWithMask);
            CMD_Copy = new DelegateCommand(Copy);
            CMD_Create = new DelegateCommand(Create);
            CMD_Save = new DelegateCommand(Save);
            CMD_Cancel = new DelegateCommand(Cancel);
            CMD_Delete = new DelegateCommand(Delete);
            CMD_SetLight = new DelegateCommand(SetLight);
            CMD_SetPreProc = new DelegateCommand(SetPreProc);
            CMD_SetTrainROI = new DelegateCommand(SetTrainROI);
            CMD_TrainPattern = new DelegateCommand(TrainPattern);
            CMD_SetMask = new DelegateCommand(SetMask);
            CMD_SetFindROI = new DelegateCommand(SetFindROI);
            CMD_FindPattern = new DelegateCommand(FindPattern);
            CMD_SyncTrainOrigin = new DelegateCommand(SyncTrainOrigin);

            // Update reads the fields assigned above, so it must come after them.
            Update();

            // Registering passes this pattern's info along with the subscriber; display graphics
            // events then reach UpdateAngleOfRoi.
            _cameraDisplay.SetGraEventSubscriber(_patternInfo, this);
        }

        void Update()
        {
            // Sets IsPatternRegistered first, because UpdateControlButtons below takes its value
            // as an argument.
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
            // The agent's stored run parameters are used only for a pattern that exists; otherwise
            // a fresh ModelFinderRunParam gives defaults to edit before Create.
            if (_patternAgent.IsPatternExist(_patternInfo.GetPatternIndex()))
            {
                RunParam = _patternAgent.GetRunParam(_patternInfo) as ModelFinderRunParam;
            }
            else
            {
                RunParam = new ModelFinderRunParam();
            }
        }

        public void InitFixturePatterns()
        {
            FixturePatterns = _patternAgent.GetFixturePatternIndexListForFov(_patternInfo);
        }

        /// <summary>
        /// Derives all button flags from one bool. For example, a registered sub pattern gives
        /// IsSubPatternRegistered true and IsSubPatternNotRegistered false, and a main pattern
        /// gives false for both.
        /// </summary>
        void UpdateControlButtons(bool isPatternRegistered)
        {
            IsPatternRegistered = isPatternRegistered;
            IsSubPatternRegistered = IsSubPattern && isPatternRegistered;
            IsSubPatternNotRegistered = IsSubPattern && isPatternRegistered == false;
            InitIsMainPatternTrained();
        }

        public void InitIsMainPatternTrained()
        {
            // Sub patterns always report false; a main pattern counts as trained only if the agent
            // returns an IPatternTrain that reports IsTrained.
            if (IsSubPattern)
            {
                IsMainPatternTrained = false;
            }
            else
            {
                var pattern = _patternAgent.GetPattern(_patternInfo.GetPatternIndex()) as IPatternTrain;
                IsMainPatternTrained = pattern != null && pattern.IsTrained();
            }
        }

        void VisibleChanged(object obj)
        {
            // obj is the bool NewValue passed from the view's IsVisibleChanged handler.
            var isVisible = (bool)obj;
            if (isVisible)
            {
                Update();
            }
            else
            {
                // On hide, the child window closes first, then the train and find graphics are
                // cleared from the display.
                CloseChildWindow();
                ClosingWindow();
            }
        }

        void CreateSubPatternWithMask(object obj)
        {
            if (_childWindow == null)
            {
                // SubMaskViewWindow opens here without checking whether the pattern is trained,
                // unlike SetMask.
                _childWindow = new SubMaskViewWindow(_patternAgent, _patternInfo);
                (_childWindow as IPatternSettingWindow).ResetPosition();
                // The Closed handler frees the child window slot, so a later command can open a
                // new window.
                _childWindow.Closed += OnWindowClosed;
                // Owning the child by the main window keeps it tied to the main window rather than
                // to this settings window.
                _childWindow.Owner = System.Windows.Application.Current.MainWindow;
                _childWindow.Show();
            }
            else
            {
                ResetWindow();
            }
        }

        void Copy(object obj)
        {
            var ret = MessageBoxUtil.ShowMessageBoxQuestion(StrTokens.MSG_Q_CopyPatternZero);
            if (ret.Equals(System.Windows.MessageBoxResult.Yes))
            {
                // The source is the main pattern for this index. If it is null or the copy fails,
                // nothing changes and no message is shown.
                var srcPattern = _patternAgent.GetMainPatternInfo(_patternInfo.GetPatternIndex());
                if (srcPattern != null && _patternAgent.CopyPattern(srcPattern.GetPatternIndex(), _patternInfo.GetPatternIndex()) == ErrorCodes.FUNC_OK)
                {
                    InitRunParam();
                    InitFixturePatterns();
                    // true is passed directly because the copy succeeded, so the existence check
                    // is not queried again.
                    UpdateControlButtons(true);
                    MessageBoxUtil.ShowMessageBoxOk(StrTokens.MSG_O_CopyCompleted);
                }
            }
        }

        void Create(object obj)
        {
            // Create runs only for a pattern that is not yet registered. The state refreshes only
            // if both Create and Save succeed; any failure returns silently.
            if (_patternAgent.IsPatternExist(_patternInfo.GetPatternIndex()) == false)
            {
                if (_patternAgent.Create(_patternInfo) == ErrorCodes.FUNC_OK)
                {
                    if (_patternAgent.Save(_patternInfo) == ErrorCodes.FUNC_OK)
                    {
                        InitRunParam();
                        InitFixturePatterns();
                        UpdateControlButtons(true);
                        MessageBoxUtil.ShowMessageBoxOk(StrTokens.MSG_O_RegisterCompleted);
                    }
                }
            }
        }

        void Save(object obj)
        {
            // A find ROI on the display is copied into RunParam before saving, so an ROI edited on
            // screen is stored.
            if (_cameraDisplay.HasFindRoi())
            {
                RunParam.SetFindROI(_cameraDisplay.GetFindRoi().Clone() as ROI);
            }
            bool isSet = _patternAgent.SetRunParam(_patternInfo, RunParam) == ErrorCodes.FUNC_OK;
            // Save is attempted even when SetRunParam failed; both results are reported together
            // in one message.
            bool isSaved = _patternAgent.Save(_patternInfo) == ErrorCodes.FUNC_OK;
            // The trained flag is refreshed whether or not saving succeeded.
            InitIsMainPatternTrained();
            if (!isSet || !isSaved)
            {
                MessageBoxUtil.ShowMessageBoxError(StrTokens.MSG_E_SaveFailed);
                return;
            }
            MessageBoxUtil.ShowMessageBoxOk(StrTokens.MSG_O_SaveCompleted);
        }

        void Cancel(object obj)
        {
            CloseChildWindow();
            ClosingWindow();
            // obj is expected to be the hosting window passed as the command parameter;
            // CloseWindow ignores anything else.
            CloseWindow(obj);
        }

        void Delete(object obj)
        {
            var ret = MessageBoxUtil.ShowMessageBoxQuestion(StrTokens.MSG_Q_Delete);
            if (ret.Equals(System.Windows.MessageBoxResult.Yes))
            {
                if (_patternAgent.IsPatternExist(_patternInfo.GetPatternIndex()))
                {
                    // Only a successful Remove switches the buttons to the unregistered state;
                    // RunParam and FixturePatterns keep their old values until the next Update.
                    if (_patternAgent.Remove(_patternInfo) == ErrorCodes.FUNC_OK)
                    {
                        UpdateControlButtons(false);
                    }
                }
            }
        }

        void ClosingWindow()
        {
            // Clears both train and find graphics on the shared display, including those drawn by
            // other pages.
            _cameraDisplay.ClearTrainGraphics(eGraphicToClear.All);
            _cameraDisplay.ClearFindGraphics(eGraphicToClear.All);
        }

        void CloseWindow(object obj)
        {
            var window = obj as System.Windows.Window;
            if (window != null)
            {
                window.Close();
            }
        }

        void CloseChildWindow()
        {
            if (_childWindow != null)
            {
                // Closing raises Closed, and OnWindowClosed then sets _childWindow to null.
                _childWindow.Close();
            }
        }

        void SetLight(object obj)
        {
            PatternLightWindowManager.ShowLightSettingWindow(_fovInfo, _patternInfo);
        }

        void SetPreProc(object obj)
        {
            if (_childWindow == null)
            {
                _childWindow = new PreProcessingWindow(_patternInfo, _cameraDisplay);
                (_childWindow as IPatternSettingWindow).ResetPosition();
                _childWindow.Closed += OnWindowClosed;
                _childWindow.Owner = System.Windows.Application.Current.MainWindow;
                _childWindow.Show();
            }
            else
            {
                ResetWindow();
            }
        }

        /// <summary>
        /// Called by the view when the angle slider changes; the display rotates its train ROI.
        /// </summary>
        public void UpdateAngleOfTrainRoi(double roiAngle)
        {
            _cameraDisplay.UpdateAngleOfTrainRoi(roiAngle);
        }

        void SetTrainROI(object obj)
        {
            // The display is pointed at this pattern before the image is read, so the ROI graphics
            // that follow belong to it.
            _cameraDisplay.SetCurrentPatternInfo(_patternInfo);
            MIL_ID image = _cameraDisplay.GetImage();
            if (image != MIL_ID.M_NULL)
            {
                var pattern = _patternAgent.GetPattern(_patternInfo) as IPatternTrain;
                // TrainParam is loaded here; UpdateAngleOfRoi later writes the display's ROI and
                // angle into it.
                TrainParam = pattern.GetTrainParam() as ImageModelFinderTrainParam;
                _cameraDisplay.ClearTrainGraphics(eGraphicToClear.All);
                var imageCenter = MilEnvironment.GetImageCenter(image);
                // Without both a stored train ROI and an origin, a default ROI and origin cross
                // are centred on the image; otherwise the stored ones are redrawn.
                if (ROI.IsNullOrEmpty(TrainParam.TrainRoi) || TrainParam.TrainOrigin == null)
                {
                    _cameraDisplay.AddTrainRoi(imageCenter, true);
                    _cameraDisplay.AddTrainOrigin(new Cross(imageCenter));
                }
                else
                {
                    _cameraDisplay.AddTrainRoi(TrainParam.TrainRoi, true);
                    _cameraDisplay.AddTrainOrigin(TrainParam.TrainOrigin);
                }
            }
        }

        void TrainPattern(object obj)
        {
            if (_cameraDisplay != null)
            {
                // The ROI is read from the display, so it reflects what the user drew, not
                // TrainParam.
                var trainRoi = _cameraDisplay.GetTrainRoi();
                if (ROI.IsNullOrEmpty(trainRoi))
                {
                    MessageBoxUtil.ShowMessageBoxError(StrTokens.MSG_E_TrainRoiNotSet);
                }
                else
                {
                    var ret = MessageBoxUtil.ShowMessageBoxQuestion(StrTokens.MSG_Q_ContinuToTrainPattern);
                    if (ret.Equals(System.Windows.MessageBoxResult.Yes))
                    {
                        var trainOrigin = _cameraDisplay.GetTrainOrigin();
                        MIL_ID trainImage = _cameraDisplay.GetImage();
                        // Graphics are cleared only after the ROI, origin and image have been read
                        // from the display.
                        _cameraDisplay.ClearTrainGraphics(eGraphicToClear.All);

                        // A fresh parameter object is built from the current image and copies of
                        // the ROI and origin; other fields keep their defaults.
                        var trainParam = new ImageModelFinderTrainParam();
                        trainParam.TrainImage = trainImage;
                        trainParam.TrainRoi = trainRoi.Clone() as ROI;
                        trainParam.TrainOrigin = trainOrigin.Clone() as Cross;

                        // On failure an error is shown and the method stops; success shows a
                        // completion message.
                        if (_patternAgent.Train(_patternInfo, trainParam) != ErrorCodes.FUNC_OK)
                        {
                            MessageBoxUtil.ShowMessageBoxError(StrTokens.MSG_E_TrainFailed);
                            return;
                        }

                        MessageBoxUtil.ShowMessageBoxOk(StrTokens.MSG_O_TrainCompleted);
                    }
                }
            }
        }

        void SetMask(object obj)
        {
            if (_childWindow == null)
            {
                var pattern = _patternAgent.GetPattern(_patternInfo) as IPatternTrain;
                // The mask editor opens only for a trained pattern, since the mask applies to the
                // trained model.
                if (pattern != null && pattern.IsTrained())
                {
                    _childWindow = new ImageMaskViewWindow(_patternAgent, _patternInfo);
                    (_childWindow as IPatternSettingWindow).ResetPosition();
                    _childWindow.Closed += OnWindowClosed;
                    _childWindow.Owner = System.Windows.Application.Current.MainWindow;
                    _childWindow.Show();
                }
                else
                {
                    MessageBoxUtil.ShowMessageBoxError(StrTokens.MSG_E_PatternNotTrained);
                }
            }
            else
            {
                ResetWindow();
            }
        }

        void ResetWindow()
        {
            // Restores a minimized child window before repositioning it, so a repeated command
            // brings back the existing tool.
            if (_childWindow.WindowState == System.Windows.WindowState.Minimized)
            {
                _childWindow.WindowState = System.Windows.WindowState.Normal;
            }
            (_childWindow as IPatternSettingWindow).ResetPosition();
        }

        void OnWindowClosed(object sender, EventArgs e)
        {
            _childWindow = null;
        }

        void SetFindROI(object obj)
        {
            _cameraDisplay.SetCurrentPatternInfo(_patternInfo);
            MIL_ID image = _cameraDisplay.GetImage();
            // Nothing is drawn when the display has no image.
            if (image != MIL_ID.M_NULL)
            {
                var imageSize = MilEnvironment.GetImageSize(image);
                // Uses the RunParam find ROI when it is valid for this image size; otherwise
                // RoiUtil supplies a default for that size.
                var findRoi = GetFindROIFromRunParam(imageSize, RunParam);
                _cameraDisplay.AddFindRoi(findRoi, false, eColor.Tomato);
            }
        }

        /// <summary>
        /// The validity check is delegated to runParam against the image size, so a ROI stored for
        /// another resolution can fall back to the default.
        /// </summary>
        ROI GetFindROIFromRunParam(ImageSize imageSize, ModelFinderRunParam runParam)
        {
            if (runParam.IsValidFindRoi(imageSize))
            {
                return runParam.GetFindRoi();
            }
            else
            {
                return RoiUtil.GetDefaultFindRoi(imageSize);
            }
        }

        void FindPattern(object obj)
        {
            // An inactive pattern is rejected before any graphics are cleared or parameters
            // changed.
            if (_patternInfo.IsActivated == false)
            {
                MessageBoxUtil.ShowMessageBoxError(StrTokens.MSG_E_PatternNotActivated);
                return;
            }

            if (_cameraDisplay != null)
            {
                MIL_ID image = _cameraDisplay.GetImage();
                PatternResult result;

                bool foundOnly = false;

                // As in Save, an ROI edited on the display overrides the stored find ROI, but here
                // it is only pushed to the agent and not saved.
                if (_cameraDisplay.HasFindRoi())
                {
                    RunParam.SetFindROI(_cameraDisplay.GetFindRoi().Clone() as ROI);
                }
                _cameraDisplay.ClearTrainGraphics(eGraphicToClear.All);
                _cameraDisplay.ClearFindGraphics(eGraphicToClear.All);
                _cameraDisplay.ClearMeasureGraphics(eGraphicToClear.All);
                // The run parameters go to the agent before Find, so the search uses the find ROI
                // just taken from the display.
                _patternAgent.SetRunParam(_patternInfo, RunParam);
                result = _patternAgent.Find(_patternInfo, image, null);
                // foundOnly is false here, so Draw gets the result whether or not a match was
                // found.
                _patternAgent.Draw(_patternInfo, result, _cameraDisplay, foundOnly);

                // Only the NotFound status raises a message; other statuses just leave the drawn
                // result.
                if (result.Status == eFoundStatus.NotFound)
                {
                    MessageBoxUtil.ShowMessageBoxError(StrTokens.MSG_E_PatternNotFound);
                }
            }
        }

        void SyncTrainOrigin(object obj)
        {
            if (_childWindow == null)
            {
                // Origin sync needs at least one registered sub pattern under this pattern, so the
                // window opens only when the agent reports one.
                if (_patternAgent.HasSubPattern(_patternInfo))
                {
                    _childWindow = new TrainOriginSyncWindow(_patternAgent, _patternInfo, _cameraDisplay);
                    (_childWindow as IPatternSettingWindow).ResetPosition();
                    _childWindow.Closed += OnWindowClosed;
                    _childWindow.Owner = System.Windows.Application.Current.MainWindow;
                    _childWindow.Show();
                }
                else
                {
                    MessageBoxUtil.ShowMessageBoxError(StrTokens.MSG_E_NoSubPatterns);
                }
            }
            else
            {
                ResetWindow();
            }
        }

        /// <summary>
        /// Only train ROI events are handled; others are ignored. TrainParam takes the ROI drawn on
        /// the display, which may be the default one at the image center, with the angle rounded
        /// to one decimal with Math.Round's default to-even rule, so 12.25 becomes 12.2.
        /// </summary>
        public void UpdateAngleOfRoi(eGraRoiType graRoiType, object param)
        {
            if (graRoiType == eGraRoiType.TrainRoi)
            {
                TrainParam.TrainRoi = _cameraDisplay.GetTrainRoi();
                TrainParam.TrainRoi.Angle.Degree = Math.Round((double)param, 1);
                NotifyPropertyChanged("TrainParam");
            }
        }

    }
}
