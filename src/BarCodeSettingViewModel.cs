/*
 * Backs the bar code setting screen: at construction it reads the pattern's run parameters and
 * fixture index list from the pattern agent, then exposes commands for the buttons. A find ROI
 * drawn on the shared camera display is copied into RunParam on both Save and FindPattern. Save
 * pushes RunParam to the agent and then persists it. FindPattern pushes the same edits and runs a
 * search on the displayed image. Hiding the view or cancelling clears the find graphics from the
 * camera display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using System.Windows;

using Matrox.MatroxImagingLibrary;

using Aurora.View;
using Aurora.Api.DataType;

using VisionCommon;
using MilCommon;
using MilPattern;
using VisionCommonUI;
using VisionCommonUI.Resources;

namespace MilUI
{
    public class BarCodeSettingViewModel : NotifyPropertyChangedBase
    {
        private PatternInfo _patternInfo;

        public PatternInfo PatternInfo
        {
            get { return _patternInfo; }
            set { SetProperty(ref _patternInfo, value); }
        }

        private Aurora.Api.Logger _logger = new Aurora.Api.Logger("BarCodeSettingViewModel");

        private CodeRunParam _runParam;

        public CodeRunParam RunParam
        {
            get { return _runParam; }
            set { SetProperty(ref _runParam, value); }
        }

        /// <summary>
        /// Each list holds every value of its enum, built once, for the combo boxes to bind to.
        /// </summary>
        public IEnumerable<eMilCodeType> CodeTypeItems { get; } = Enum.GetValues(typeof(eMilCodeType)).Cast<eMilCodeType>();
        public IEnumerable<eMilThresholdMode> ThresholdModeItems { get; } = Enum.GetValues(typeof(eMilThresholdMode)).Cast<eMilThresholdMode>();
        public IEnumerable<eMilSpeed> SpeedItems { get; } = Enum.GetValues(typeof(eMilSpeed)).Cast<eMilSpeed>();

        private IEnumerable<int> _fixturePatterns;

        public IEnumerable<int> FixturePatterns
        {
            get { return _fixturePatterns; }
            set { SetProperty(ref _fixturePatterns, value); }
        }

        public ICommand CMD_VisibleChanged { get; }
        public ICommand CMD_Save { get; }
        public ICommand CMD_Cancel { get; }
        public ICommand CMD_SetLight { get; }
        public ICommand CMD_SetFindROI { get; }
        public ICommand CMD_FindPattern { get; }

        private PatternAgentBase _patternAgent;
        private CameraDisplay _cameraDisplay;
        private FovInfo _fovInfo;

        /// <summary>
        /// The two Init calls run last because both read the agent and pattern info stored just
        /// above.
        /// </summary>
        public BarCodeSettingViewModel(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milCameraDisplay, FovInfo fovInfo)
        {
            _patternAgent = patternAgent;
            _patternInfo = patternInfo;
            _cameraDisplay = milCameraDisplay;
            _fovInfo = fovInfo;

            CMD_VisibleChanged = new DelegateCommand(VisibleChanged);
            CMD_Save = new DelegateCommand(Save);
            CMD_Cancel = new DelegateCommand(Cancel);
            CMD_SetLight = new DelegateCommand(SetLight);
            CMD_SetFindROI = new DelegateCommand(SetFindROI);
            CMD_FindPattern = new DelegateCommand(FindPattern);

            InitRunParam();
            InitFixturePatterns();
        }

        public void InitRunParam() 
        {
            // RunParam becomes null when the agent returns a run param that is not a CodeRunParam.
            RunParam = _patternAgent!.GetRunParam(_patternInfo) as CodeRunParam;
        }

        public void InitFixturePatterns()
        {
            FixturePatterns = _patternAgent.GetFixturePatternIndexListForFov(_patternInfo);
        }

        private void VisibleChanged(object obj)
        {
            // The view passes DependencyPropertyChangedEventArgs.NewValue, a boxed bool, so the
            // cast holds for that caller; only hiding clears graphics, and showing does nothing.
            bool visibility = (bool)obj;
            if (!visibility)
            {
                ClosingWindow();
            }
        }

        private void Save(object obj)
        {
            // Only a find ROI the user has placed on the display replaces the one in RunParam;
            // otherwise RunParam keeps its own.
            if (_cameraDisplay!.HasFindRoi())
            {
                RunParam.SetFindROI(_cameraDisplay.GetFindRoi().Clone() as ROI);
            }

            // SetRunParam must come before Save so the agent persists the edited values; the
            // confirmation appears after both return.
            _patternAgent!.SetRunParam(_patternInfo, RunParam);
            _patternAgent!.Save(_patternInfo);
            MessageBoxUtil.ShowMessageBoxOk(StrTokens.MSG_O_SaveCompleted);
        }

        private void Cancel(object obj)
        {
            // Graphics are cleared first; if the command parameter is not a Window, nothing is
            // closed.
            ClosingWindow();
            CloseWindow(obj);
        }

        private void ClosingWindow()
        {
            _cameraDisplay!.ClearFindGraphics(eGraphicToClear.ALL);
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

        private void SetFindROI(object obj)
        {
            MIL_ID imageId = _cameraDisplay!.GetImage();
            // With no image on the display nothing is drawn, since the fallback ROI needs the
            // image size.
            if (imageId != MIL.M_NULL)
            {
                ImageSize imageSize = MilEnvironment.GetImageSize(imageId);
                ROI roi = GetFindROIFromRunParam(imageSize, RunParam);
                _cameraDisplay!.AddFindRoi(roi, false, eColor.GREEN);
            }
        }

        private ROI GetFindROIFromRunParam(ImageSize imageSize, CodeRunParam runParam)
        {
            // The stored find ROI is reused when it fits the image; otherwise a ROI is built at
            // the image centre, e.g. 1920x1080 gives (960, 540), with 100 and 300 as its other
            // arguments.
            if (runParam.IsValidFindRoi(imageSize)) 
            {
                return runParam.GetFindRoi();
            }

            return new ROI(new ImagePoint(imageSize.Width * 0.5, imageSize.Height * 0.5), 100, 300);
        }

        private void FindPattern(object obj)
        {
            // An inactive pattern only shows an error, and no search runs.
            if (!_patternInfo.IsActivated)
            {
                MessageBoxUtil.ShowMessageBoxError(StrTokens.MSG_E_PatternNotActivated);
            }
            else
            {
                if (_cameraDisplay != null)
                {
                    MIL_ID imageId = _cameraDisplay.GetImage();
                    PatternResult findResult;

                    // As in Save, a find ROI drawn on the display goes into RunParam and then to
                    // the agent before Find, so the search uses the on-screen region without
                    // calling Save.
                    if (_cameraDisplay.HasFindRoi())
                    {
                        RunParam.SetFindROI(_cameraDisplay.GetFindRoi().Clone() as ROI);
                    }

                    // Old find and measure graphics are removed before Draw, so only this result
                    // stays on the display.
                    _cameraDisplay.ClearFindGraphics(eGraphicToClear.ALL);
                    _cameraDisplay.ClearMeasureGraphics(eGraphicToClear.ALL);

                    _patternAgent.SetRunParam(_patternInfo, RunParam);
                    // A null ROI is passed, so the only find region handed over in this method is
                    // the one set into RunParam above.
                    findResult = _patternAgent!.Find(PatternInfo, imageId, (ROI)null);
                    _patternAgent!.Draw(PatternInfo, findResult, _cameraDisplay);

                    // The result is drawn first, and only NotFound shows an error; any other
                    // status shows no message.
                    if (findResult.Status == eFoundStatus.NotFound)
                    {
                        MessageBoxUtil.ShowMessageBoxError(StrTokens.MSG_E_PatternNotFound);
                    }
                }
            }
        }
    }
}
