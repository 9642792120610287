/*
 * Builds the Blob settings window. If the Blob type supports sub patterns, it holds a tab control
 * with the main pattern and sub ids 1 to 4. Otherwise it holds a single settings view. Each view
 * gets its own BlobSettingViewModel, and all of them share the same agent, camera display and FOV.
 * Sub patterns not yet stored get a cloned PatternInfo carrying their sub id, so their tab can
 * register them through Create. SetTitle and ResetPosition serve IPatternSettingWindow.
 */
using VisionCommon;
using System.Windows;
using System.Windows.Controls;

namespace MilUI
{
    /// <summary>
    /// BlobSettingWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class BlobSettingWindow : Window, IPatternSettingWindow
    {
        #region Title
        public string WINDOW_TITLE => "Blob";
        #endregion

        #region Members
        private PatternAgentBase _patternAgent;
        private PatternInfo _patternInfo;
        private CameraDisplay _milCameraDisplay;
        private FovInfo _fovInfo;
        #endregion

        public BlobSettingWindow(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milCameraDisplay, FovInfo fovInfo)
        {
            InitializeComponent();
            
            _patternAgent = patternAgent;
            _patternInfo = patternInfo;
            _milCameraDisplay = milCameraDisplay;
            _fovInfo = fovInfo;

            SetTitle();
            CreateView();
        }

        #region Methods

        private void CreateView()
        {
            // The layout depends only on whether the Blob type supports sub patterns, not on the
            // particular pattern passed in.
            if (PatternConstants.IsSubPatternSupport(ePatternType.Blob))
            {
                CreateSubPatternView();
            }
            else
            {
                CreateSinglePatternView();
            }
        }

        private void CreateSinglePatternView()
        {
            var grid = new Grid();

            var blobSettingView = new BlobSettingView();
            blobSettingView.DataContext = new BlobSettingViewModel(_patternAgent, _patternInfo, _milCameraDisplay, _fovInfo);

            grid.Children.Add(blobSettingView);
            blobSettingScrollViewer.Content = grid;
        }

        private void CreateSubPatternView()
        {
            var subPatternTabControl = new TabControl();
            subPatternTabControl.Style = FindResource("styleSubPatternTabControl") as Style;

            AddMainPatternTabControl(subPatternTabControl);
            AddSubPatternTabControl(subPatternTabControl);

            blobSettingScrollViewer.Content = subPatternTabControl;
        }

        private void AddMainPatternTabControl(TabControl subPatternTabControl)
        {
            AddPatternTabControl(subPatternTabControl, _patternAgent, _patternInfo, _milCameraDisplay, _fovInfo);
        }

        private void AddSubPatternTabControl(TabControl subPatternTabControl)
        {
            // Covers sub ids 1 through 4. An absent sub pattern is built from a clone of the main
            // info with the id suffixed to its description. For example, id 2 turns "Blob" into
            // "Blob_2".
            for (int id = 1; id < 5; id++)
            {
                PatternInfo info;

                var index = PatternAgentBase.GetSubPatternIndex(_patternInfo, id);
                if (_patternAgent.IsPatternExist(index))
                {
                    info = _patternAgent.GetPatternInfo(index);
                }
                else
                {
                    info = _patternInfo.Clone() as PatternInfo;
                    info.SetPatternSubId(id);
                    info.Description += $"_{id}";
                }

                AddPatternTabControl(subPatternTabControl, _patternAgent, info, _milCameraDisplay, _fovInfo);
            }
        }

        private void AddPatternTabControl(TabControl subPatternTabControl, PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milCameraDisplay, FovInfo fovInfo)
        {
            var blobSettingView = new BlobSettingView();
            blobSettingView.DataContext = new BlobSettingViewModel(patternAgent, patternInfo, milCameraDisplay, fovInfo);

            // The tab header is the pattern's sub id as text, so the main tab shows the main
            // pattern's own sub id.
            var tabItem = new TabItem()
            {
                Header = patternInfo.GetPatternSubId().ToString(),
                Content = blobSettingView,
            };
            tabItem.Style = FindResource("styleSubMenuRootTabItem") as Style;

            subPatternTabControl.Items.Add(tabItem);
        }

        public void SetTitle()
        {
            this.Title = WINDOW_TITLE;
        }

        /// <summary>
        /// Places the window with ratios 0.6 (left) and 0.15 (top), which WindowUtil computes from
        /// the main window.
        /// </summary>
        public void ResetPosition()
        {
            Left = WindowUtil.GetLeftWithRatioOnMainWindow(0.6);
            Top = WindowUtil.GetTopWithRatioOnMainWindow(0.15);
        }

        #endregion
    }
}
