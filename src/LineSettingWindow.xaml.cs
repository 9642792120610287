/*
 * A settings window for a line-finder pattern. It fills its scroll viewer with either one
 * LineSettingView or a tab control holding the main pattern followed by its sub-patterns. Which
 * layout is used depends only on whether the LineFinder pattern type supports sub-patterns. Every
 * view gets its own LineSettingViewModel, and all of them share the same agent, camera display and
 * FOV passed to the constructor.
 */
using System.Windows;
using VisionCommon;

namespace MilUI
{
    public partial class LineSettingWindow : Window, IPatternSettingWindow
    {
        #region Public Property
        public string WINDOW_TITLE { get => "Line Finder"; }
        #endregion

        #region Private Fields
        PatternAgentBase _patternAgent;
        PatternInfo _patternInfo;
        CameraDisplay _milCameraDisplay;

        FovInfo _fovInfo;
        #endregion

        #region Constructor
        public LineSettingWindow(PatternAgentBase patternAgent,
            PatternInfo patternInfo,
            CameraDisplay milCameraDisplay,
            FovInfo fovInfo)
        {
            InitializeComponent();
                        
            _patternAgent = patternAgent;
            _patternInfo = patternInfo;
            _milCameraDisplay = milCameraDisplay;
            _fovInfo = fovInfo;

            SetTitle();
            CreateView();
        }
        #endregion

        private void CreateView()
        {
            // The choice depends on the pattern type, not on which sub-patterns exist, so the
            // tabbed layout is shown even when none are registered.
            if (PatternConstants.IsSubPatternSupport(ePatternType.LineFinder))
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
            var grid = new System.Windows.Controls.Grid();
            var view = new LineSettingView
            {
                DataContext = new LineSettingViewModel(_patternAgent, _patternInfo, _milCameraDisplay, _fovInfo),
            };
            grid.Children.Add(view);
            lineSettingScrollViewer.Content = grid;
        }

        private void CreateSubPatternView()
        {
            var subPatternTabControl = new System.Windows.Controls.TabControl();
            subPatternTabControl.Style = this.FindResource("styleSubPatternTabControl") as System.Windows.Style;

            AddMainPatternTabControl(subPatternTabControl);
            AddSubPatternTabControl(subPatternTabControl);

            lineSettingScrollViewer.Content = subPatternTabControl;
        }

        private void AddMainPatternTabControl(System.Windows.Controls.TabControl subPatternTabControl)
        {
            AddPatternTabControl(subPatternTabControl, _patternAgent, _patternInfo, _milCameraDisplay, _fovInfo);
        }

        private void AddSubPatternTabControl(System.Windows.Controls.TabControl subPatternTabControl)
        {
            // Sub ids 1 to 4, which makes five tabs together with the main pattern.
            for (int subId = 1; subId < 5; subId++)
            {
                PatternInfo patternInfo;

                var patternIndex = PatternAgentBase.GetSubPatternIndex(_patternInfo, subId);
                // A registered sub-pattern is loaded from the agent. Otherwise a clone of the main
                // pattern info is given the sub id and a "_n" suffix, so a description "Edge"
                // becomes "Edge_2"; that clone is registered only when Create is used in its tab.
                if (_patternAgent.IsPatternExist(patternIndex))
                {
                    patternInfo = _patternAgent.GetPatternInfo(patternIndex);
                }
                else
                {
                    patternInfo = _patternInfo.Clone() as PatternInfo;
                    patternInfo.SetPatternSubId(subId);
                    patternInfo.Description += string.Format("_{0}", subId);
                }
                AddPatternTabControl(subPatternTabControl, _patternAgent, patternInfo, _milCameraDisplay, _fovInfo);
            }
        }

        private void AddPatternTabControl(System.Windows.Controls.TabControl subPatternTabControl, 
            PatternAgentBase patternAgent, 
            PatternInfo patternInfo, 
            CameraDisplay milCameraDisplay, 
            FovInfo fovInfo)
        {
            var view = new LineSettingView
            {
                DataContext = new LineSettingViewModel(patternAgent, patternInfo, milCameraDisplay, fovInfo),
            };

            var tabItem = new System.Windows.Controls.TabItem()
            {
                Header = patternInfo.GetPatternSubId().ToString(),
                Content = view,
            };
            // FindResource throws if the named style is not found from this window.
            tabItem.Style = this.FindResource("styleSubMenuRootTabItem") as System.Windows.Style;
            subPatternTabControl.Items.Add(tabItem);
        }


        #region IPatternSettingWindow 멤버
        public void SetTitle()
        {
            this.Title = WINDOW_TITLE;
        }

        public void ResetPosition()
        {
            // Places the window at 60% across and 20% down the main window, as computed by
            // WindowUtil.
            this.Left = WindowUtil.GetLeftWithRatioOnMainWindow(0.6);
            this.Top = WindowUtil.GetTopWithRatioOnMainWindow(0.2);
        }
        #endregion
    }
}
