/*
 * Backs the Caliper settings panel for one pattern. It loads registration state, run parameters
 * and fixture patterns from the agent, then saves or test-finds the pattern against the image on
 * the shared camera display. Angle edits run in both directions. Slider changes reach the display
 * through UpdateAngleOfFindRoi, and the display reports ROI angle changes back through
 * UpdateAngleOfRoi, because the constructor registers this object as the pattern's graphics event
 * subscriber. One preprocessing child window is tracked, and it is closed when the panel hides or
 * on Cancel.
 */
using Aurora.Api;
using Aurora.Api.DataType;
using Aurora.View;

using MIL = Matrox.MatroxImagingLibrary;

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
    public class CaliperSettingViewModel : NotifyPropertyChangedBase, IGraEventSubscriber
    {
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

        private CaliperRunParam _runParam;
        public CaliperRunParam RunParam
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
        public IEnumerable<eModelType> ModelTypeItems { get; } =
            Enum.GetValues(typeof(eModelType)).Cast<eModelType>();
        public IEnumerable<eMilSpeed> SpeedItems { get; } =
            Enum.GetValues(typeof(eMilSpeed)).Cast<eMilSpeed>();
        public IEnumerable<eMilDetailLevel> DetailLevelItems { get; } =
            Enum.GetValues(typeof(eMilDetailLevel)).Cast<eMilDetailLevel>();
        public IEnumerable<eMilAccuracy> AccuracyItems { get; } =
            Enum.GetValues(typeof(eMilAccuracy)).Cast<eMilAccuracy>();
        #endregion

        #region Commands
        public ICommand CMD_VisibleChanged { get; }
        public ICommand CMD_Save { get; }
        public ICommand CMD_Cancel { get; }
        public ICommand CMD_SetLight { get; }
        public ICommand CMD_SetPreProc { get; }
        public ICommand CMD_SetFindROI { get; }
        public ICommand CMD_FindPattern { get; }
        #endregion

        private Logger _logger = new Logger(typeof(CaliperSettingViewModel).Name);

        #region Members
        private PatternAgentBase _patternAgent;
        private CameraDisplay _cameraDisplay;
        private FovInfo _fovInfo;

        private Window _childWindow = null;
        #endregion

        public CaliperSettingViewModel(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milcameraDisplay, FovInfo fovInfo)
        {
            _patternAgent = patternAgent;
            _patternInfo = patternInfo;
            _cameraDisplay = milcameraDisplay;
            _fovInfo = fovInfo;

            CMD_VisibleChanged = new DelegateCommand(VisibleChanged);
            CMD_Save = new DelegateCommand(Save);
            CMD_Cancel = new DelegateCommand(Cancel);
            CMD_SetLight = new DelegateCommand(SetLight);
            CMD_SetPreProc = new DelegateCommand(SetPreProc);
            CMD_SetFindROI = new DelegateCommand(SetFindROI);
            CMD_FindPattern = new DelegateCommand(FindPattern);

            InitRegistered();
            InitRunParam();
            InitFixturePatterns();

            // Registers this view model with the display under this pattern, so that ROI graphics
            // events reach UpdateAngleOfRoi.
            _cameraDisplay.SetGraEventSubscriber(_patternInfo, this);
        }

        #region Methods

        #region Init
        public void InitRegistered()
        {
            // 0. Registered
            IsPatternRegistered = _patternAgent.IsPatternExist(_patternInfo.GetPatternIndex());
        }

        /// <summary>
        /// Depends on IsPatternRegistered, which InitRegistered sets, so the two must run in this
        /// order. RunParam is loaded only for a registered pattern.
        /// </summary>
        public void InitRunParam()
        {
            if (IsPatternRegistered)
            {
                RunParam = _patternAgent.GetRunParam(_patternInfo) as CaliperRunParam;
            }
        }

        public void InitFixturePatterns()
        {
            FixturePatterns = _patternAgent.GetFixturePatternIndexListForFov(_patternInfo);
        }

        #endregion

        /// <summary>
        /// Hiding closes the preprocessing window and clears find graphics. Showing clears find and
        /// measure graphics, so results from another pattern do not stay on the shared display.
        /// </summary>
        private void VisibleChanged(object obj)
        {
            var isVisible = (bool)obj;
            if (isVisible == false)
            {
                CloseChildWindow();
                ClosingWindow();
            }
            else
            {
                _cameraDisplay.ClearFindGraphics(eGraphicToClear.All);
                _cameraDisplay.ClearMeasureGraphics(eGraphicToClear.All);
            }
        }

        private void Save(object obj)
        {
            Save();
            MessageBoxUtil.ShowMessageBoxOk(Resources.StrTokens.MSG_O_SaveCompleted);
        }

        /// <summary>
        /// A public save that shows no message box, usable from outside the command.
        /// </summary>
        public void Save()
        {
            if (_cameraDisplay.HasFindRoi())
            {
                RunParam.FindROI = _cameraDisplay.GetFindRoi().Clone() as ROI;
            }

            _patternAgent.SetRunParam(_patternInfo, RunParam);
            _patternAgent.Save(_patternInfo);
        }

        private void Cancel(object obj)
        {
            CloseChildWindow();
            ClosingWindow();
            CloseWindow(obj);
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

        /// <summary>
        /// Close raises Closed, which runs OnWindowClosed and nulls _childWindow.
        /// </summary>
        private void CloseChildWindow()
        {
            if (_childWindow != null)
            {
                _childWindow.Close();
            }
        }

        private void SetLight(object obj)
        {
            PatternLightWindowManager.ShowLightSettingWindow(_fovInfo, _patternInfo);
        }

        private void SetPreProc(object obj)
        {
            if (_childWindow == null)
            {
                _childWindow = new PreProcessingWindow(_patternInfo, _cameraDisplay);
                (_childWindow as IPatternSettingWindow).ResetPosition();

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
        /// The display is told the current pattern before the ROI is added.
        /// </summary>
        private void SetFindROI(object obj)
        {
            _cameraDisplay.SetCurrentPatternInfo(_patternInfo);

            var image = _cameraDisplay.GetImage();
            if (image != MIL.MIL.M_NULL)
            {
                var imageSize = MilEnvironment.GetImageSize(image);
                var roi = GetFindROIFromRunParam(imageSize, RunParam);

                _cameraDisplay.AddFindRoi(roi, true, eColor.ROI);
            }
        }

        /// <summary>
        /// The saved ROI is reused only when its width and height both lie strictly between 0 and
        /// the image dimensions. Its position is not checked. Otherwise it falls back to a 100
        /// wide, 300 high box at the centre. For example, a 1000 by 800 image gives a box centred
        /// at (500, 400).
        /// </summary>
        private ROI GetFindROIFromRunParam(ImageSize imageSize, CaliperRunParam runParam)
        {
            if (0 < runParam.FindROI.Width && runParam.FindROI.Width < imageSize.Width &&
                0 < runParam.FindROI.Height && runParam.FindROI.Height < imageSize.Height)
            {
                return runParam.FindROI.Clone() as ROI;
            }

            return new ROI(
                    new ImagePoint(imageSize.Width * 0.5, imageSize.Height * 0.5),
                    100,
                    300,
                    Angle.CreateWithDegree(0));
        }

        /// <summary>
        /// Slider path: the angle goes straight to the display's find ROI, and RunParam is updated
        /// afterwards through UpdateAngleOfRoi.
        /// </summary>
        public void UpdateAngleOfFindRoi(double roiAngle)
        {
            _cameraDisplay.UpdateAngleOfFindRoi(roiAngle);
        }

        /// <summary>
        /// Same sequence as a save, followed by Find and Draw. Unlike the Blob panel, this one
        /// clears only find and measure graphics, not train graphics.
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
                    RunParam.FindROI = _cameraDisplay.GetFindRoi().Clone() as ROI;
                }

                // 0. Clear gra.
                _cameraDisplay.ClearFindGraphics(eGraphicToClear.All);
                _cameraDisplay.ClearMeasureGraphics(eGraphicToClear.All);

                // 1. SetRunParam
                _patternAgent.SetRunParam(_patternInfo, RunParam);

                // 2. Find Pattern
                result = _patternAgent.Find(_patternInfo, image, null);

                // 3. Draw Pattern         
                _patternAgent.Draw(_patternInfo, result, _cameraDisplay, false);

                if (result.Status == eFoundStatus.NotFound)
                {
                    MessageBoxUtil.ShowMessageBoxError(Resources.StrTokens.MSG_E_PatternNotFound);
                }
            }
        }
        #endregion

        /// <summary>
        /// Only FindRoi events are handled. The param must be a boxed double, or the cast throws.
        /// </summary>
        public void UpdateAngleOfRoi(eGraRoiType graRoiType, object param)
        {
            if (graRoiType == eGraRoiType.FindRoi)
            {
                // Rounds to one decimal, so 12.34 becomes 12.3. The RunParam reference does not
                // change, so change notification is raised by hand for bindings to re-read it.
                RunParam.FindROI.Angle.Degree = Math.Round((double)param, 1);
                NotifyPropertyChanged(nameof(RunParam));
            }
        }
    }
}
