/*
 * Creates the bar code setting window, sets its fixed title and gives the embedded view a new view
 * model built from the same agent, pattern, display and FOV.
 */
using System.Windows;

using VisionCommon;
using MilCommon;

namespace MilUI
{
    /// <summary>
    /// BarCodeSettingWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class BarCodeSettingWindow : Window, IPatternSettingWindow
    {
        public string WINDOW_TITLE => "Bar Code";

        public BarCodeSettingWindow(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milCameraDisplay, FovInfo fovInfo)
        {
            InitializeComponent();
            SetTitle();
            barCodeSettingView.DataContext = new BarCodeSettingViewModel(patternAgent, patternInfo, milCameraDisplay, fovInfo);
        }

        public void SetTitle()
        {
            Title = WINDOW_TITLE;
        }

        public void ResetPosition()
        {
            // Places the window at 0.6 of the main window's width from its left edge and 0.2 of
            // its height from the top, using WindowUtil's ratios.
            Left = WindowUtil.GetLeftWithRatioOnMainWindow(0.6);
            Top = WindowUtil.GetTopWithRatioOnMainWindow(0.2);
        }
    }
}
