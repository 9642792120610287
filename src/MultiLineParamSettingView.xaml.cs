/*
 * Code-behind for one line's parameter panel. It keeps the dependencies and line index it is
 * given, hooks the angle slider once InitializeComponent has created it, and forwards each slider
 * change to its MultiLineParamSettingViewModel. Dispose only detaches that handler.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using VisionCommon;

namespace MilUI
{
    /// <summary>
    /// MultiLineParamSettingView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MultiLineParamSettingView : System.Windows.Controls.UserControl,IDisposable
    {
        PatternAgentBase _patternAgent;
        PatternInfo _patternInfo;
        CameraDisplay _cameraDisplay;
        FovInfo _fovInfo;
        int _LineIdx = 0;
        public MultiLineParamSettingView(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay cameraDisplay, FovInfo fovInfo,int lineIdx)
        {
            _patternAgent = patternAgent;
            _patternInfo = patternInfo;
            _cameraDisplay = cameraDisplay;
            _fovInfo = fovInfo;
            _LineIdx = lineIdx;

            // Must come before SetEventHandler, because InitializeComponent creates
            // sliderRoiAngle.
            InitializeComponent();
            SetEventHandler();
        }

        private void SetEventHandler()
        {
            sliderRoiAngle.SliderChangedEvent += SliderChangedEventHandler;
        }

        private void ClearEventHandler()
        {
            sliderRoiAngle.SliderChangedEvent -= SliderChangedEventHandler;
        }

        /// <summary>
        /// When DataContext is not a MultiLineParamSettingViewModel, the cast yields null and the
        /// call throws.
        /// </summary>
        public void SliderChangedEventHandler(object sender, EventArgs e)
        {
            (this.DataContext as MultiLineParamSettingViewModel).UpdateAngleOfFindRoi(sliderRoiAngle.KeyValue);
        }

        public void Dispose()
        {
            ClearEventHandler();
        }
    }
}
