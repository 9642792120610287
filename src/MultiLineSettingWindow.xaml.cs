/*
 * Hosts the multi-line setting view in a window. The view and its view model are built from the
 * same four objects and placed in the scroll viewer, and ResetPosition places the window relative
 * to the main window.
 */
using MilCommon;
using MilPattern;
using System.Windows;
using VisionCommon;

namespace MilUI
{
    public partial class MultiLineSettingWindow : Window, IPatternSettingWindow
    {
        public string WINDOW_TITLE => "Multi Line Finder";

        private PatternAgentBase _patternAgent;
        private PatternInfo _patternInfo;
        private CameraDisplay _cameraDisplay;
        private FovInfo _fovInfo;

        public MultiLineSettingWindow(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milCameraDisplay, FovInfo fovInfo)
        {
            InitializeComponent();

            _patternAgent = patternAgent;
            _patternInfo = patternInfo;
            _cameraDisplay = milCameraDisplay;
            _fovInfo = fovInfo;

            SetTitle();
            CreateView();
        }

        private void CreateView()
        {
            var view = new MultiLineSettingView(_patternAgent, _patternInfo, _cameraDisplay, _fovInfo);
            // The view model is created separately and set as the view's DataContext, so the view
            // itself only receives the objects.
            view.DataContext = new MultiLineSettingViewModel(_patternAgent, _patternInfo, _cameraDisplay, _fovInfo);
            lineSettingScrollViewer.Content = view;
        }

        public void SetTitle()
        {
            this.Title = WINDOW_TITLE;
        }

        /// <summary>
        /// Places the window at ratios 0.6 across and 0.2 down, using the helpers that compute
        /// positions on the main window.
        /// </summary>
        public void ResetPosition()
        {
            this.Left = WindowUtil.GetLeftWithRatioOnMainWindow(0.6);
            this.Top = WindowUtil.GetTopWithRatioOnMainWindow(0.2);
        }
    }
}
