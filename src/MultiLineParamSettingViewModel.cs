/*
 * Holds one line's finder parameters for a pattern. The constructor stores the agent, pattern
 * info, display, FOV and line index, loads RunParam from the agent or falls back to a default, and
 * registers itself with the display for the pattern. UpdateAngleOfFindRoi sends a slider angle to
 * the display, and UpdateAngleOfRoi writes a FindRoi angle back into RunParam. LineIdx is only
 * stored and notified.
 */
using Aurora.Api;
using Aurora.Api.DataType;
using Aurora.View;
using Aurora.View.Common;
using MilBase;
using MilCommon;
using MilEnv;
using MilPattern;
using MilPrim;
using System;
using VisionCommon;
using VisionCommon.Helpers;
using VisionCommon.Input;
using VisionCommon.Pattern.LightParam;
using VisionCommonUI.Setting.PatternSetting.Interface;

namespace MilUI
{
    public class MultiLineParamSettingViewModel: NotifyPropertyChangedBase, IGraEventSubscriber
    {
        PatternInfo _patternInfo;
        LineFinderRunParam _runParam;
        int _LineIdx;

        public PatternInfo PatternInfo { get => _patternInfo; set => SetProperty(ref _patternInfo, value);}
        public LineFinderRunParam RunParam { get => _runParam; set => SetProperty(ref _runParam, value);}
        public int LineIdx { get => _LineIdx; set => SetProperty(ref _LineIdx, value);}

        Logger _logger = new Logger(typeof(MultiLineParamSettingViewModel).Name);
        PatternAgentBase _patternAgent;
        CameraDisplay _cameraDisplay;
        FovInfo _fovInfo;

        public MultiLineParamSettingViewModel(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay cameraDisplay, FovInfo fovInfo,int lineIdx)
        {
            _patternAgent = patternAgent;
            _patternInfo = patternInfo;
            _cameraDisplay = cameraDisplay;
            _fovInfo = fovInfo;
            // Set through the property, so it raises a change notification, while the other
            // dependencies go straight into fields.
            LineIdx = lineIdx;
            InitRunParam();

            // Runs after InitRunParam, so RunParam is already set when this object is registered.
            _cameraDisplay.SetGraEventSubscriber(_patternInfo, this);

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

        private void SetFindROI(object obj)
        {
        }

        /// <summary>
        /// The stored ROI is kept only when its width and height are positive and strictly smaller
        /// than the image's. For a 1000 x 800 image, a 1200-wide ROI is replaced by the fallback
        /// built from point (500, 400) with sizes 100 and 300.
        /// </summary>
        private ROI GetFindROIFromRunParam(ImageSize imageSize, LineFinderRunParam runParam)
        {
            if (0 < runParam.FindROI.Width && runParam.FindROI.Width < imageSize.Width && 0 < runParam.FindROI.Height && runParam.FindROI.Height < imageSize.Height)
            {
                return runParam.FindROI.Clone() as ROI;
            }
            else
                return new ROI(new ImagePoint(imageSize.Width * 0.5, imageSize.Height * 0.5), 100, 300, Angle.CreateWithDegree(0));
        }

        /// <summary>
        /// Passes the angle straight to the display without changing RunParam here.
        /// </summary>
        public void UpdateAngleOfFindRoi(double roiAngle)
        {
            _cameraDisplay.UpdateAngleOfFindRoi(roiAngle);
        }
       

        /// <summary>
        /// Only FindRoi is handled, and param must be a boxed double rounded to 0.1 degree (12.34
        /// becomes 12.3). The whole RunParam is re-announced because the nested angle change
        /// notifies nothing.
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
