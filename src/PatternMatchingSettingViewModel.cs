/*
 * A settings screen for one pattern slot: it holds the slot's PatternInfo, the agent that
 * registers, trains, finds, copies, removes and stores patterns, the camera display where train
 * and find regions are drawn, and the FOV info used for light settings. Each command calls into
 * the agent and, on success, reloads RunParam and the fixture list from the agent and resets the
 * registration flags. Train and find regions pass between display graphics and parameter objects;
 * a find region drawn on the display is used in place of the one stored in RunParam. Only one
 * child tool window is tracked at a time in _childWindow, and its Closed handler clears that slot.
 */
namespace MilUI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Aurora;
    using Aurora.Api;
    using Aurora.Api.DataType;
    using Aurora.View;
    using Matrox.MatroxImagingLibrary;
    using MilCommon;
    using MilPattern;
    using VisionCommon;
    using Resources = VisionCommonUI.Resources;
    using VisionCommonUI;

    public class PatternMatchingSettingViewModel : NotifyPropertyChangedBase
    {
        private Logger _logger = new Logger("PatternMatchingSettingVM");

        private bool _isPatternRegistered = false;

        private bool _isSubPatternRegistered = false;

        /// <summary>
        /// Kept separately rather than derived as the negation of _isSubPatternRegistered, because
        /// for a main pattern both sub-pattern flags stay false.
        /// </summary>
        private bool _isSubPatternNotRegistered = false;


        public ICommand CMD_VisibleChanged { get; private set; }

        public ICommand CMD_Copy { get; private set; }

        public ICommand CMD_Create { get; private set; }

        public ICommand CMD_Save { get; private set; }

        public ICommand CMD_Cancel { get; private set; }

        public ICommand CMD_Delete { get; private set; }

        public ICommand CMD_SetLight { get; private set; }

        public ICommand CMD_SetPreProc { get; private set; }

        public ICommand CMD_SetTrainROI { get; private set; }

        public ICommand CMD_TrainPattern { get; private set; }

        public ICommand CMD_SetMask { get; private set; }

        public ICommand CMD_SetFindROI { get; private set; }

        public ICommand CMD_FindPattern { get; private set; }

        public ICommand CMD_SyncTrainOrigin { get; private set; }

        /// <summary>
        /// Set once in the constructor from the pattern index and raises no change notification, so
        /// UpdateControlButtons must run after it for the sub-pattern flags to be correct.
        /// </summary>
        public bool IsSubPattern { get; set; }

        public bool IsPatternRegistered
        {
            get => this._isPatternRegistered;
            set => this.SetProperty(ref this._isPatternRegistered, value);
        }

        public bool IsSubPatternRegistered
        {
            get => this._isSubPatternRegistered;
            set => this.SetProperty(ref this._isSubPatternRegistered, value);
        }

        public bool IsSubPatternNotRegistered
        {
            get => this._isSubPatternNotRegistered;
            set => this.SetProperty(ref this._isSubPatternNotRegistered, value);
        }

        /// <summary>
        /// Every value of eMilPatSpeed, taken once when the instance is built; AccuracyItems does
        /// the same for eMilAccuracy.
        /// </summary>
        public IEnumerable<eMilPatSpeed> SpeedItems { get; } = Enum.GetValues(typeof(eMilPatSpeed)).Cast<eMilPatSpeed>();

        public IEnumerable<eMilAccuracy> AccuracyItems { get; } = Enum.GetValues(typeof(eMilAccuracy)).Cast<eMilAccuracy>();

        private PatternInfo _patternInfo;

        public PatternInfo PatternInfo
        {
            get => this._patternInfo;
            set => this.SetProperty(ref this._patternInfo, value);
        }

        private PatternMatchingTrainParam _trainParam;

        public PatternMatchingTrainParam TrainParam
        {
            get => this._trainParam;
            set => this.SetProperty(ref this._trainParam, value);
        }

        private PatternMatchingRunParam _runParam;

        public PatternMatchingRunParam RunParam
        {
            get => this._runParam;
            set => this.SetProperty(ref this._runParam, value);
        }

        private IEnumerable<int> _fixturePatterns;

        public IEnumerable<int> FixturePatterns
        {
            get => this._fixturePatterns;
            set => this.SetProperty(ref this._fixturePatterns, value);
        }

        private PatternAgentBase _patternAgent = null;

        private CameraDisplay _cameraDisplay = null;

        private FovInfo _fovInfo = null;

        /// <summary>
        /// The one open tool window (pre-processing, mask or train-origin sync), or null when none
        /// is open. SetPreProc, SetMask and SyncTrainOrigin only create a window while this is
        /// null, and OnWindowClosed sets it back to null when that window closes.
        /// </summary>
        private Window _childWindow = null;

        public PatternMatchingSettingViewModel(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milCameraDisplay, FovInfo fovInfo)
        {
            this._patternAgent = patternAgent;
            this._patternInfo = patternInfo;
            this._cameraDisplay = milCameraDisplay;
            this._fovInfo = fovInfo;

            // Must be set before UpdateControlButtons runs at the end of the constructor, which
            // reads it to derive the sub-pattern flags.
            this.IsSubPattern = PatternConstants.IsSubPattern(this._patternInfo.GetPatternIndex());

            this.CMD_VisibleChanged = new DelegateCommand(this.VisibleChanged);
            this.CMD_Copy = new DelegateCommand(this.Copy);
            this.CMD_Create = new DelegateCommand(this.Create);
            this.CMD_Save = new DelegateCommand(this.Save);
            this.CMD_Cancel = new DelegateCommand(this.Cancel);
            this.CMD_Delete = new DelegateCommand(this.Delete);
            this.CMD_SetLight = new DelegateCommand(this.SetLight);
            this.CMD_SetPreProc = new DelegateCommand(this.SetPreProc);
            this.CMD_SetTrainROI = new DelegateCommand(this.SetTrainROI);
            this.CMD_TrainPattern = new DelegateCommand(this.TrainPattern);
            this.CMD_SetMask = new DelegateCommand(this.SetMask);
            this.CMD_SetFindROI = new DelegateCommand(this.SetFindROI);
            this.CMD_FindPattern = new DelegateCommand(this.FindPattern);
            this.CMD_SyncTrainOrigin = new DelegateCommand(this.SyncTrainOrigin);

            // InitRegistered fills IsPatternRegistered from the agent, and UpdateControlButtons
            // then reuses that value to set both sub-pattern flags.
            this.InitRegistered();
            this.InitRunParam();
            this.InitFixturePatterns();

            this.UpdateControlButtons(this.IsPatternRegistered);
        }

        public void InitRegistered()
        {
            this.IsPatternRegistered = this._patternAgent.IsPatternExist(this._patternInfo.GetPatternIndex());
        }

        public void InitRunParam()
        {
            // When no pattern exists at this index yet, RunParam is a new default object rather
            // than being read from the agent.
            if (this._patternAgent.IsPatternExist(this._patternInfo.GetPatternIndex()))
            {
                // The as cast gives null when the agent returns a run-parameter object of another
                // type.
                this.RunParam = this._patternAgent.GetRunParam(this._patternInfo) as PatternMatchingRunParam;
            }
            else
            {
                this.RunParam = new PatternMatchingRunParam();
            }
        }

        public void InitFixturePatterns()
        {
            this.FixturePatterns = this._patternAgent.GetFixturePatternIndexListForFov(this._patternInfo);
        }

        /// <summary>
        /// Derives both sub-pattern flags from one registration state. For example, a registered
        /// sub pattern gives IsSubPatternRegistered true and IsSubPatternNotRegistered false; for a
        /// main pattern both are false whatever isPatternRegistered is.
        /// </summary>
        private void UpdateControlButtons(bool isPatternRegistered)
        {
            this.IsPatternRegistered = isPatternRegistered;
            this.IsSubPatternRegistered = this.IsSubPattern && isPatternRegistered;
            this.IsSubPatternNotRegistered = this.IsSubPattern && (!isPatternRegistered);
        }

        private void VisibleChanged(object obj)
        {
            // The command parameter has to be a boxed bool; any other value makes this cast throw.
            bool isVisible = (bool)obj;

            // Only hiding triggers cleanup: the child window is closed first, then the train and
            // find graphics are cleared. Becoming visible does nothing.
            if (!isVisible)
            {
                this.CloseChildWindow();
                this.ClosingWindow();
            }
        }

        private void Copy(object obj)
        {
            var result = MessageBoxUtil.ShowMessageBoxQuestion(Resources.StrTokens.MSG_Q_CopyPatternZero);

            if (result == MessageBoxResult.Yes)
            {
                // Pattern Index 0에 등록된 Pattern을 가져온다.
                PatternInfo patternInfoZero = this._patternAgent.GetMainPatternInfo(this._patternInfo.GetPatternIndex());

                // A null main-pattern info or a failed copy ends the command with no message. On
                // success the copied pattern's run parameters and fixture list are reloaded from
                // the agent before the slot is marked registered.
                if (patternInfoZero != null && this._patternAgent.CopyPattern(patternInfoZero.GetPatternIndex(), this._patternInfo.GetPatternIndex()) == ErrorCodes.FUNC_OK)
                {
                    this.InitRunParam();
                    this.InitFixturePatterns();

                    UpdateControlButtons(true);

                    MessageBoxUtil.ShowMessageBoxOk(Resources.StrTokens.MSG_O_CopyCompleted);
                }
            }
        }

        private void Create(object obj)
        {
            // Only acts on an empty slot. The new pattern is saved right away, and the screen is
            // refreshed only when both Create and Save return FUNC_OK; if either fails, nothing
            // changes and no message is shown.
            if (!this._patternAgent.IsPatternExist(this._patternInfo.GetPatternIndex()))
            {
                if (this._patternAgent.Create(this._patternInfo) == ErrorCodes.FUNC_OK)
                {
                    if (this._patternAgent.Save(this._patternInfo) == ErrorCodes.FUNC_OK)
                    {
                        this.InitRunParam();
                        this.InitFixturePatterns();

                        this.UpdateControlButtons(true);

                        MessageBoxUtil.ShowMessageBoxOk(Resources.StrTokens.MSG_O_RegisterCompleted);
                    }
                }
            }
        }

        /// <summary>
        /// Save takes the find region from the display when one is drawn, otherwise it keeps the
        /// region already in RunParam, then stores the run parameters and writes the pattern. A
        /// nonzero return from either shows an error instead of the completion message.
        /// </summary>
        private void Save(object obj)
        {
            if (this._cameraDisplay.HasFindRoi())
            {
                RunParam.SetFindROI(this._cameraDisplay.GetFindRoi().Clone() as ROI);
            }

            bool isSet = this._patternAgent.SetRunParam(this._patternInfo, this.RunParam) == ErrorCodes.FUNC_OK;
            // Save is the left operand of the ||, so it runs even when SetRunParam has already
            // failed. The error message then covers either failure.
            if (this._patternAgent.Save(this._patternInfo) != ErrorCodes.FUNC_OK || !isSet)
            {
                MessageBoxUtil.ShowMessageBoxError(Resources.StrTokens.MSG_E_SaveFailed);
                return;
            }

            MessageBoxUtil.ShowMessageBoxOk(Resources.StrTokens.MSG_O_SaveCompleted);
        }

        private void Cancel(object obj)
        {
            // Same cleanup as hiding the view; afterwards the command parameter is closed only if
            // it is a Window.
            this.CloseChildWindow();
            this.ClosingWindow();
            this.CloseWindow(obj);
        }

        private void Delete(object obj)
        {
            var result = MessageBoxUtil.ShowMessageBoxQuestion(Resources.StrTokens.MSG_Q_Delete);

            if (result == MessageBoxResult.Yes)
            {
                // The slot is checked again after the confirmation, and the flags are cleared only
                // when Remove returns FUNC_OK.
                if (this._patternAgent.IsPatternExist(this._patternInfo.GetPatternIndex()))
                {
                    if (this._patternAgent.Remove(this._patternInfo) == ErrorCodes.FUNC_OK)
                    {
                        this.UpdateControlButtons(false);
                    }
                }
            }
        }

        private void ClosingWindow()
        {
            // Clears only train and find graphics; FindPattern also clears measure graphics.
            this._cameraDisplay.ClearTrainGraphics(eGraphicToClear.All);
            this._cameraDisplay.ClearFindGraphics(eGraphicToClear.All);
        }

        private void CloseChildWindow()
        {
            if (this._childWindow != null)
            {
                // This does not null _childWindow itself; the slot is freed by OnWindowClosed
                // through the window's Closed event.
                this._childWindow.Close();
            }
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
            // The light window is opened by a static manager and is not tracked in _childWindow,
            // so it does not block the other tool windows.
            PatternLightWindowManager.ShowLightSettingWindow(this._fovInfo, this._patternInfo);
        }

        private void SetPreProc(object obj)
        {
            if (this._childWindow == null)
            {
                // Position is reset, the Closed handler is attached so the slot frees itself, and
                // the owner is set to the main window, all before Show.
                this._childWindow = new PreProcessingWindow(this._patternInfo, this._cameraDisplay);
                (this._childWindow as IPatternSettingWindow).ResetPosition();
                this._childWindow.Closed += OnWindowClosed;
                this._childWindow.Owner = Application.Current.MainWindow;
                this._childWindow.Show();
            }
            else
            {
                // Any tool window already open is restored and repositioned, even when it is a
                // different kind of window from the one this command opens.
                this.ResetWindow();
            }
        }

        private void SetTrainROI(object obj)
        {
            MIL_ID image = this._cameraDisplay.GetImage();
            // Without an image on the display, the command does nothing.
            if (image != MIL.M_NULL)
            {
                // The stored train parameters come from the agent's pattern object and not from
                // the display, so reopening shows what was last trained.
                IPatternTrain pattern = this._patternAgent.GetPattern(this._patternInfo) as IPatternTrain;
                this.TrainParam = pattern.GetTrainParam() as PatternMatchingTrainParam;

                this._cameraDisplay.ClearTrainGraphics(eGraphicToClear.All);

                ImagePoint imageCenter = MilEnvironment.GetImageCenter(image);

                // A default region and a cross are both placed at the image center when either the
                // stored region is empty or the stored origin is null, so a stored region is never
                // paired with a made-up origin.
                if (ROI.IsNullOrEmpty(this.TrainParam.TrainRoi) || this.TrainParam.TrainOrigin == null)
                {
                    this._cameraDisplay.AddTrainRoi(imageCenter, false);
                    this._cameraDisplay.AddTrainOrigin(new Cross(imageCenter));
                }
                else
                {
                    this._cameraDisplay.AddTrainRoi(this.TrainParam.TrainRoi, false);
                    this._cameraDisplay.AddTrainOrigin(this.TrainParam.TrainOrigin);
                }
            }
        }

        /// <summary>
        /// Checks run in this order: the display must exist, a train region must be drawn, the
        /// origin must lie inside the find region, and the user must confirm. Only then are train
        /// graphics cleared and training started.
        /// </summary>
        private void TrainPattern(object obj)
        {
            if (this._cameraDisplay != null)
            {
                ROI trainRoi = this._cameraDisplay.GetTrainRoi();
                if (ROI.IsNullOrEmpty(trainRoi))
                {
                    MessageBoxUtil.ShowMessageBoxError(Resources.StrTokens.MSG_E_TrainRoiNotSet);
                }
                else
                {
                    Cross trainOrigin = this._cameraDisplay.GetTrainOrigin();
                    if (!IsValidTrainOrigin(trainOrigin))
                    {
                        MessageBoxUtil.ShowMessageBoxError(Resources.StrTokens.MSG_E_InvalidTrainOrigin);
                    }
                    else
                    {
                        var result = MessageBoxUtil.ShowMessageBoxQuestion(Resources.StrTokens.MSG_Q_ContinuToTrainPattern);

                        if (result == MessageBoxResult.Yes)
                        {
                            MIL_ID image = this._cameraDisplay.GetImage();

                            this._cameraDisplay.ClearTrainGraphics(eGraphicToClear.All);

                            // Clones of the drawn region and cross are passed, not the display's
                            // own objects, together with the image currently on the display.
                            if (this._patternAgent.Train(this._patternInfo, new PatternMatchingTrainParam
                            {
                                TrainImage = image,
                                TrainRoi = trainRoi.Clone() as ROI,
                                TrainOrigin = trainOrigin.Clone() as Cross
                            }) != ErrorCodes.FUNC_OK)
                            {
                                MessageBoxUtil.ShowMessageBoxError(Resources.StrTokens.MSG_E_TrainFailed);
                                return;
                            }

                            MessageBoxUtil.ShowMessageBoxOk(Resources.StrTokens.MSG_O_TrainCompleted);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Bounds are inclusive. With a find region from Left 100 to Right 500, an origin at X 100
        /// or 500 passes and X 99 or 501 fails; Y is checked against Top and Bottom the same way.
        /// </summary>
        private bool IsValidTrainOrigin(Cross trainOrigin)
        {
            MIL_ID image = this._cameraDisplay.GetImage();
            if (image != MIL.M_NULL)
            {
                ImageSize imageSize = MilEnvironment.GetImageSize(image);

                ROI findRoi = this._cameraDisplay.GetFindRoi();
                // With no find region drawn, the region checked is the RunParam region when it is
                // valid for this image size, otherwise the default region.
                if (ROI.IsNullOrEmpty(findRoi))
                {
                    findRoi = this.GetFindROIFromRunParam(imageSize, this.RunParam);
                }

                if (trainOrigin.Origin.X < findRoi.Left ||
                    trainOrigin.Origin.Y < findRoi.Top ||
                    trainOrigin.Origin.X > findRoi.Right ||
                    trainOrigin.Origin.Y > findRoi.Bottom)
                {
                    return false;
                }
            }

            // Also reached when the display has no image, so in that case no bounds check is made.
            return true;
        }

        private void SetMask(object obj)
        {
            if (this._childWindow == null)
            {
                IPatternTrain pattern = this._patternAgent.GetPattern(this._patternInfo) as IPatternTrain;

                // A mask can only be edited on a pattern that has been trained; a null cast result
                // shows the same error as an untrained pattern.
                if (pattern != null && pattern.IsTrained())
                {
                    this._childWindow = new ImageMaskViewWindow(this._patternAgent, this._patternInfo);
                    (this._childWindow as IPatternSettingWindow).ResetPosition();
                    this._childWindow.Closed += OnWindowClosed;
                    this._childWindow.Owner = Application.Current.MainWindow;
                    this._childWindow.Show();
                }
                else
                {
                    MessageBoxUtil.ShowMessageBoxError(Resources.StrTokens.MSG_E_PatternNotTrained);
                }
            }
            else
            {
                this.ResetWindow();
            }
        }

        /// <summary>
        /// Callers only reach this while _childWindow is non-null. A minimized window is restored
        /// before it is repositioned.
        /// </summary>
        private void ResetWindow()
        {
            if (this._childWindow.WindowState == WindowState.Minimized)
            {
                this._childWindow.WindowState = WindowState.Normal;
            }

            (this._childWindow as IPatternSettingWindow).ResetPosition();
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            // Frees the slot so the next tool command can open a new window.
            this._childWindow = null;
        }

        private void SetFindROI(object obj)
        {
            MIL_ID image = this._cameraDisplay.GetImage();
            if (image != MIL.M_NULL)
            {
                ImageSize imageSize = MilEnvironment.GetImageSize(image);
                // The region drawn in yellow here is not written back to RunParam; Save and
                // FindPattern read it from the display later.
                ROI findRoi = this.GetFindROIFromRunParam(imageSize, this.RunParam);
                this._cameraDisplay.AddFindRoi(findRoi, false, eColor.Yellow);
            }
        }

        private ROI GetFindROIFromRunParam(ImageSize imageSize, PatternMatchingRunParam runParam)
        {
            // Falls back to the default region for this image size whenever the stored region is
            // not valid for it.
            if (runParam.IsValidFindRoi(imageSize))
            {
                return runParam.GetFindRoi();
            }
            else
            {
                return RoiUtil.GetDefaultFindRoi(imageSize);
            }
        }

        private void FindPattern(object obj)
        {
            // The activation check comes first, so an inactive pattern is rejected before the
            // display is touched.
            if (!this._patternInfo.IsActivated)
            {
                MessageBoxUtil.ShowMessageBoxError(Resources.StrTokens.MSG_E_PatternNotActivated);
                return;
            }

            if (this._cameraDisplay != null)
            {
                MIL_ID image = this._cameraDisplay.GetImage();

                // A drawn find region replaces the one in RunParam for this search and is also
                // kept in RunParam for a later Save.
                if (this._cameraDisplay.HasFindRoi())
                {
                    RunParam.SetFindROI(this._cameraDisplay.GetFindRoi().Clone() as ROI);
                }

                // Train, find and measure graphics are all cleared before the agent draws the new
                // result.
                this._cameraDisplay.ClearTrainGraphics(eGraphicToClear.All);
                this._cameraDisplay.ClearFindGraphics(eGraphicToClear.All);
                this._cameraDisplay.ClearMeasureGraphics(eGraphicToClear.All);

                this._patternAgent.SetRunParam(this._patternInfo, this.RunParam);

                PatternResult patternResult = this._patternAgent.Find(this._patternInfo, image);

                // The result is drawn before the not-found message, so the search graphics stay on
                // screen behind the error box.
                this._patternAgent.Draw(this._patternInfo, patternResult, this._cameraDisplay);

                if (patternResult.Status == eFoundStatus.NotFound)
                {
                    MessageBoxUtil.ShowMessageBoxError(Resources.StrTokens.MSG_E_PatternNotFound);
                }
            }
        }

        private void SyncTrainOrigin(object obj)
        {
            if (this._childWindow == null)
            {
                // The sync window only opens when the agent reports sub patterns for this pattern;
                // otherwise an error is shown.
                if (this._patternAgent.HasSubPattern(this._patternInfo))
                {
                    this._childWindow = new TrainOriginSyncWindow(this._patternAgent, this._patternInfo, this._cameraDisplay);
                    (this._childWindow as IPatternSettingWindow).ResetPosition();
                    this._childWindow.Closed += OnWindowClosed;
                    this._childWindow.Owner = Application.Current.MainWindow;
                    this._childWindow.Show();
                }
                else
                {
                    MessageBoxUtil.ShowMessageBoxError(Resources.StrTokens.MSG_E_NoSubPatterns);
                }
            }
            else
            {
                this.ResetWindow();
            }
        }
    }
}
