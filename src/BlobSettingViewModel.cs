/*
 * Backs the Blob settings panel for one pattern. The constructor reads three things from the
 * pattern agent: whether the pattern is registered, its run parameters and the fixture pattern
 * list. Commands then create, save, delete and test that pattern against the image on the shared
 * camera display. Before a save or a test find, the find ROI drawn on the display is copied into
 * RunParam, so edits made on screen reach the agent. One preprocessing child window is tracked in
 * _childWindow, and hiding the panel clears find graphics from the display.
 */
using Aurora.Api;
using Aurora.Api.DataType;
using Aurora.View;

using Matrox.MatroxImagingLibrary;

using MilCommon;

using MilPattern;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using VisionCommon;

using VisionCommonUI;
using Resources = VisionCommonUI.Resources;

namespace MilUI
{
    public class BlobSettingViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Set once in the constructor from the pattern index. It is a plain auto-property, so
        /// later changes would raise no change notification.
        /// </summary>
        public bool IsSubPattern { get; set; }

        private bool _isPatternRegistered;
        public bool IsPatternRegistered
        {
            get => _isPatternRegistered;
            set => SetProperty(ref _isPatternRegistered, value);
        }

        private PatternInfo _patternInfo;
        public PatternInfo PatternInfo
        {
            get => _patternInfo;
            set => SetProperty(ref _patternInfo, value);
        }

        private BlobRunParam _runParam;
        public BlobRunParam RunParam
        {
            get => _runParam;
            set => SetProperty(ref _runParam, value);
        }

        private IEnumerable<int> _fixturePatterns;
        public IEnumerable<int> FixturePatterns
        {
            get => _fixturePatterns;
            set => SetProperty(ref _fixturePatterns, value);
        }

        #region Items
        /// <summary>
        /// Enum value lists for binding choice controls, built once per view model instance.
        /// </summary>
        public IEnumerable<eMilSpeed> SpeedItems { get; } =
            Enum.GetValues(typeof(eMilSpeed)).Cast<eMilSpeed>();
        public IEnumerable<eMilDetailLevel> DetailLevelItems { get; } =
            Enum.GetValues(typeof(eMilDetailLevel)).Cast<eMilDetailLevel>();
        public IEnumerable<eMilAccuracy> AccuracyItems { get; } =
            Enum.GetValues(typeof(eMilAccuracy)).Cast<eMilAccuracy>();
        #endregion

        #region Commands
        public ICommand CMD_VisibleChanged { get; }
        public ICommand CMD_Create { get; }
        public ICommand CMD_Save { get; }
        public ICommand CMD_Cancel { get; }
        public ICommand CMD_Delete { get; }
        public ICommand CMD_SetLight { get; }
        public ICommand CMD_SetPreProc { get; }
        public ICommand CMD_SetFindROI { get; }
        public ICommand CMD_FindPattern { get; }
        #endregion

        private Logger _logger = new Logger("BlobSettingVM");

        #region Members
        private PatternAgentBase _patternAgent;
        private CameraDisplay _cameraDisplay;
        private FovInfo _fovInfo;

        private Window _childWindow = null;
        #endregion
        /// <summary>
        /// The commands are created before the Init calls. InitRunParam and InitFixturePatterns
        /// read _patternInfo, so it must be assigned first, as it is here.
        /// </summary>
        public BlobSettingViewModel(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milCameraDisplay, FovInfo fovInfo)
        {
            _patternAgent = patternAgent;
            _patternInfo = patternInfo;
            _cameraDisplay = milCameraDisplay;
            _fovInfo = fovInfo;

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

            InitRegistered();
            InitRunParam();
            InitFixturePatterns();
        }

        #region Methods

        #region Init
        public void InitRegistered()
        {
            // 0. Registered
            IsPatternRegistered = _patternAgent.IsPatternExist(_patternInfo.GetPatternIndex());
        }

        /// <summary>
        /// A registered pattern takes its parameters from the agent. The "as" cast yields null if
        /// the agent returns something other than a BlobRunParam. An unregistered pattern starts
        /// from a default BlobRunParam, so RunParam is set in both cases.
        /// </summary>
        public void InitRunParam()
        {
            if (_patternAgent.IsPatternExist(_patternInfo.GetPatternIndex()))
            {
                RunParam = _patternAgent.GetRunParam(_patternInfo) as BlobRunParam;
            }
            else
            {
                RunParam = new BlobRunParam();
            }
        }

        public void InitFixturePatterns()
        {
            FixturePatterns = _patternAgent.GetFixturePatternIndexListForFov(_patternInfo);
        }

        #endregion

        /// <summary>
        /// obj is the NewValue of IsVisibleChanged from the view, a boxed bool, so any other
        /// argument makes the cast throw. Only the hide transition acts.
        /// </summary>
        private void VisibleChanged(object obj)
        {
            var isVisible = (bool)obj;
            if (isVisible == false)
            {
                ClosingWindow();
            }
        }

        /// <summary>
        /// Runs only when no pattern exists at this index. The pattern is created and then saved,
        /// and IsPatternRegistered and the message change only when both calls return FUNC_OK. A
        /// failure in either call leaves the state unchanged with no message.
        /// </summary>
        private void Create(object obj)
        {
            if (_patternAgent.IsPatternExist(_patternInfo.GetPatternIndex()) == false)
            {
                if (ErrorCodes.FUNC_OK == _patternAgent.Create(_patternInfo))
                {
                    if (ErrorCodes.FUNC_OK == _patternAgent.Save(_patternInfo))
                    {
                        IsPatternRegistered = true;

                        MessageBoxUtil.ShowMessageBoxOk(Resources.StrTokens.MSG_O_RegisterCompleted);
                    }
                }
            }
        }

        /// <summary>
        /// A clone of the displayed ROI is stored rather than the display's own object. The
        /// parameters are then handed to the agent before Save persists the pattern.
        /// </summary>
        private void Save(object obj)
        {
            if (_cameraDisplay.HasFindRoi())
            {
                RunParam.SetFindROI(_cameraDisplay.GetFindRoi().Clone() as ROI);
            }

            _patternAgent.SetRunParam(_patternInfo, RunParam);
            _patternAgent.Save(_patternInfo);

            MessageBoxUtil.ShowMessageBoxOk(Resources.StrTokens.MSG_O_SaveCompleted);
        }

        /// <summary>
        /// The command parameter should be the hosting Window. Any other value only clears the find
        /// graphics and leaves the window open.
        /// </summary>
        private void Cancel(object obj)
        {
            ClosingWindow();
            CloseWindow(obj);
        }

        /// <summary>
        /// The removal runs through the application dispatcher after a Yes answer. This keeps the
        /// IsPatternRegistered change on the UI thread. The existence check guards against removing
        /// an absent pattern.
        /// </summary>
        private void Delete(object obj)
        {
            if (MessageBoxResult.Yes == MessageBoxUtil.ShowMessageBoxQuestion(Resources.StrTokens.MSG_Q_Delete))
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (_patternAgent.IsPatternExist(_patternInfo.GetPatternIndex()))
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
            _cameraDisplay.ClearFindGraphics(eGraphicToClear.All);
        }

        private void CloseWindow(object obj)
        {
            var window = obj as Window;
            if (window != null)
            {
                window.Close();
            }
        }

        private void SetLight(object obj)
        {
            PatternLightWindowManager.ShowLightSettingWindow(_fovInfo, _patternInfo);
        }

        /// <summary>
        /// At most one preprocessing window is kept open. A second call restores it from Minimized
        /// and repositions it instead of opening another.
        /// </summary>
        private void SetPreProc(object obj)
        {
            if (_childWindow == null)
            {
                _childWindow = new PreProcessingWindow(_patternInfo, _cameraDisplay);
                (_childWindow as IPatternSettingWindow).ResetPosition();

                // The Closed handler nulls _childWindow, which lets the next SetPreProc build a
                // fresh window.
                _childWindow.Closed += OnWindowClosed;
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
        /// Does nothing while the display holds no image (M_NULL). Otherwise it places a find ROI
        /// taken from RunParam, or a default ROI, on the display.
        /// </summary>
        private void SetFindROI(object obj)
        {
            var image = _cameraDisplay.GetImage();
            if (image != MIL.M_NULL)
            {
                var imageSize = MilEnvironment.GetImageSize(image);
                var roi = GetFindROIFromRunParam(imageSize, RunParam);

                _cameraDisplay.AddFindRoi(roi, false, eColor.ROI);
            }
        }

        /// <summary>
        /// Uses the saved ROI when RunParam judges it valid for this image size. Otherwise it falls
        /// back to a 500 by 500 box at the image centre with angle 0. For example, a 2000 by 1500
        /// image gives a box centred at (1000, 750).
        /// </summary>
        private ROI GetFindROIFromRunParam(ImageSize imageSize, BlobRunParam runParam)
        {
            if (runParam.IsValidFindRoi(imageSize))
            {
                return runParam.GetFindRoi();
            }

            return new ROI(
                    new ImagePoint(imageSize.Width * 0.5, imageSize.Height * 0.5),
                    500,
                    500,
                    Angle.CreateWithDegree(0));
        }

        /// <summary>
        /// The pattern must be activated. The order of steps matters: the display ROI is copied
        /// into RunParam, then train, find and measure graphics are cleared, then the agent
        /// receives the parameters before Find. This way the search uses the on-screen ROI and
        /// draws onto a clean display.
        /// </summary>
        private void FindPattern(object obj)
        {
            if (_patternInfo.IsActivated == false)
            {
                MessageBoxUtil.ShowMessageBoxError(Resources.StrTokens.MSG_E_PatternNotActivated);
                return;
            }

            if (_cameraDisplay != null)
            {
                var image = _cameraDisplay.GetImage();

                PatternResult result;

                if (_cameraDisplay.HasFindRoi())
                {
                    RunParam.SetFindROI(_cameraDisplay.GetFindRoi().Clone() as ROI);
                }

                // 0. Clear gra.
                _cameraDisplay.ClearTrainGraphics(eGraphicToClear.All);
                _cameraDisplay.ClearFindGraphics(eGraphicToClear.All);
                _cameraDisplay.ClearMeasureGraphics(eGraphicToClear.All);

                // 1. SetRunParam
                _patternAgent.SetRunParam(_patternInfo, RunParam);

                // 2. Find Pattern
                result = _patternAgent.Find(_patternInfo, image, null);

                // 3. Draw Pattern         
                _patternAgent.Draw(_patternInfo, result, _cameraDisplay, false);

                // Draw has already run when this check happens, so the error box appears over
                // whatever graphics Draw produced.
                if (result.Status == eFoundStatus.NotFound)
                {
                    MessageBoxUtil.ShowMessageBoxError(Resources.StrTokens.MSG_E_PatternNotFound);
                }
            }
        }
        #endregion
    }
}
