/*
 * Opens the line width settings as a window. The constructor loads the XAML, sets the title "Line
 * Width", and binds the embedded view to a new LineWidthSettingViewModel built from the
 * constructor arguments. ResetPosition places it with WindowUtil, using the same ratios as the
 * line intersection window.
 */
using Aurora.View;
using System.Windows;
using VisionCommon;

namespace MilUI
{
    /// <summary>
    /// LineWidthSettingWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class LineWidthSettingWindow : Window, IPatternSettingWindow
    {
        #region IPatternSettingWindow
        public string WINDOW_TITLE
        {
            get { return "Line Width"; }
        }
        #endregion
        public LineWidthSettingWindow(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milCameraDisplay, FovInfo fovInfo)
        {
            InitializeComponent();
            SetTitle();
            // Depends on InitializeComponent having already created the lineWidthSettingView
            // field.
            this.lineWidthSettingView.DataContext = new LineWidthSettingViewModel(patternAgent, patternInfo, milCameraDisplay, fovInfo);
        }

        #region IPatternSettingWindow
        public void SetTitle()
        {
            this.Title = WINDOW_TITLE;
        }
        public void ResetPosition()
        {
            this.Left = WindowUtil.GetLeftWithRatioOnMainWindow(0.6);
            this.Top = WindowUtil.GetTopWithRatioOnMainWindow(0.05);
        }
        #endregion
    }
}
