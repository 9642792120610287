/*
 * Hosts the caliper settings view in a window. The constructor builds the XAML content and sets
 * the title. It then gives the inner view a CaliperSettingViewModel built from the pattern agent,
 * pattern, camera display and FOV it receives.
 */
using System.Windows;

using MilPattern;
using MilCommon;


namespace MilUI
{
    /// <summary>
    /// CaliperSettingWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CaliperSettingWindow : Window, VisionCommon.IPatternSettingWindow
    {
        #region VisionCommon.IPatternSettingWindow 인터페이스 구현

        public string WINDOW_TITLE { get => "Caliper"; }
        #endregion
        #region 생성자 / 소멸자
        public CaliperSettingWindow(VisionCommon.PatternAgentBase patternAgent, VisionCommon.PatternInfo patternInfo, CameraDisplay milCameraDisplay, VisionCommon.FovInfo fovInfo)
        {
            InitializeComponent();

            SetTitle();

            // The view model goes on the inner view, not the window, so only that view's bindings
            // resolve against it.
            caliperSettingView.DataContext = new CaliperSettingViewModel(patternAgent, patternInfo, milCameraDisplay, fovInfo);
        }
        #endregion

        #region 함수 - VisionCommon.IPatternSettingWindow 인터페이스 구현
        public void SetTitle()
        {
            this.Title = WINDOW_TITLE;
        }
        public void ResetPosition()
        {
            // Places the window 60% across and 20% down, using ratios measured against the main
            // window.
            this.Left = VisionCommon.WindowUtil.GetLeftWithRatioOnMainWindow(0.6);
            this.Top = VisionCommon.WindowUtil.GetTopWithRatioOnMainWindow(0.2);
        }
        #endregion

    }
}
