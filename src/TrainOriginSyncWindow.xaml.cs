/*
 * Builds the train origin sync view, gives it a view model made from the pattern agent, pattern
 * info and camera display, links it back to this window and adds it to the grid. Closing disposes
 * that view before the base class raises Closing.
 */
using System.ComponentModel;
using System.Windows;

using VisionCommon;

namespace MilUI
{
    /// <summary>
    /// TrainOriginSyncWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class TrainOriginSyncWindow : Window, IPatternSettingWindow
    {
        #region Member Variables
        private TrainOriginSyncView _trainOriginSyncView;
        #endregion

        #region Properties
        public string WINDOW_TITLE { get { return "Train Origin Sync"; } }
        #endregion

        #region Constructors
        public TrainOriginSyncWindow(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milCameraDisplay)
        {
            InitializeComponent();

            SetTitle();
            
            CreateView(patternAgent, patternInfo, milCameraDisplay);
        }
        #endregion

        #region Implements IPatternSettingWindow
        public void SetTitle()
        {
            this.Title = WINDOW_TITLE;
        }

        /// <summary>
        /// Must run after InitializeComponent, because it adds to the grid declared in XAML. The
        /// view model's constructor already fills the pattern list.
        /// </summary>
        public void CreateView(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milCameraDisplay)
        {
            _trainOriginSyncView = new TrainOriginSyncView();
            _trainOriginSyncView.DataContext = new TrainOriginSyncViewModel(patternAgent, patternInfo, milCameraDisplay);
            _trainOriginSyncView.ParentWindow = this;
            this.gridTrainOriginSyncView.Children.Add(_trainOriginSyncView);
        }

        public void ResetPosition()
        {
            // Left and top are computed through WindowUtil from the ratios 0.55 and 0.25.
            this.Left = WindowUtil.GetLeftWithRatioOnMainWindow(0.55);
            this.Top = WindowUtil.GetTopWithRatioOnMainWindow(0.25);
        }

        /// <summary>
        /// Disposes the view on closing without cancelling, then raises Closing for subscribers.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            _trainOriginSyncView.Dispose();
            base.OnClosing(e);
        }
        #endregion
    }
}
