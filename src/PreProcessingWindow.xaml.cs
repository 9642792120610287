using MilPattern;
using System.ComponentModel;
using System.Windows;
using VisionCommon;

namespace MilUI
{
    /// <summary>
    /// PreProcessingWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    /// 
    public partial class PreProcessingWindow : Window, IPatternSettingWindow
    {
        #region Variables
        private PreProcessingSettingView _preProcessingSettingView;
        #endregion

        public string WINDOW_TITLE
        {
            get
            {
                return "PreProcessing Window";
            }
        }

        public PreProcessingWindow(PatternInfo patternInfo, ICameraDisplay cameraDisplay)
        {
            InitializeComponent();
            SetTitle();
            CreateView(patternInfo, cameraDisplay);
        }

        public void SetTitle()
        {
            this.Title = WINDOW_TITLE;
        }

        /// <summary>
        /// ParentWindow lets the view's Apply and Cancel buttons close this window.
        /// </summary>
        public void CreateView(PatternInfo patternInfo, ICameraDisplay cameraDisplay)
        {
            _preProcessingSettingView = new PreProcessingSettingView(patternInfo, cameraDisplay);
            _preProcessingSettingView.ParentWindow = this;
            preProcessingView.Children.Add(_preProcessingSettingView);
            this.DataContext = null;
        }

        public void ResetPosition()
        {
            // Places the window at 63% across and 16% down, relative to the main window.
            this.Left = WindowUtil.GetLeftWithRatioOnMainWindow(0.63);
            this.Top = WindowUtil.GetTopWithRatioOnMainWindow(0.16);
        }

        /// <summary>
        /// Runs on every close, including Apply, Cancel and the title bar. It unsubscribes the
        /// sliders and frees the view's image buffers, then raises Closing for subscribers.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            _preProcessingSettingView.Dispose();
            _preProcessingSettingView.DataContext = null;
            base.OnClosing(e);
        }
    }
}
