/*
 * Builds the Correlation settings window content in code. If sub-patterns are supported for
 * Correlation, it shows a tab control with the given pattern plus sub-pattern ids 1 to 4;
 * otherwise it shows a single settings view. Each view gets its own
 * PatternMatchingSettingViewModel over the shared agent, display and FOV. The constructor must
 * call InitializeComponent before CreateView, because CreateView fills
 * patternMatchingSettingScrollViewer from the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using VisionCommon;

namespace MilUI {
    public partial class PatternMatchingSettingWindow : Window, IPatternSettingWindow {
        private PatternAgentBase _patternAgent;
        private PatternInfo _patternInfo;
        private CameraDisplay _milCameraDisplay;
        private FovInfo _fovInfo;

        public string WINDOW_TITLE => "Pattern Matching";

        public PatternMatchingSettingWindow(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milCameraDisplay, FovInfo fovInfo) {
            InitializeComponent();

            _patternAgent = patternAgent;
            _patternInfo = patternInfo;
            _milCameraDisplay = milCameraDisplay;
            _fovInfo = fovInfo;
            
            SetTitle();
            CreateView();
        }

        private void CreateView() {
            // The choice depends on the Correlation type as a whole, not on the pattern being
            // edited.
            if (PatternConstants.IsSubPatternSupport(ePatternType.Correlation)) {
                CreateSubPatternView();
            } else {
                CreateSinglePatternView();
            }
        }

        private void CreateSinglePatternView() {
            Grid patternMatchingGrid = new Grid();
            PatternMatchingSettingView patternMatchingSettingView = new PatternMatchingSettingView {
                DataContext = new PatternMatchingSettingViewModel(_patternAgent, _patternInfo, _milCameraDisplay, _fovInfo)
            };
            patternMatchingGrid.Children.Add(patternMatchingSettingView);
            patternMatchingSettingScrollViewer.Content = patternMatchingGrid;
        }

        private void CreateSubPatternView() {
            TabControl subPatternTabControl = new TabControl();
            // FindResource throws if the style key is not found in the reachable resources.
            subPatternTabControl.Style = FindResource("styleSubPatternTabControl") as Style;
            AddMainPatternTabControl(subPatternTabControl);
            AddSubPatternTabControl(subPatternTabControl);
            patternMatchingSettingScrollViewer.Content = subPatternTabControl;
        }

        private void AddMainPatternTabControl(TabControl subPatternTabControl) {
            AddPatternTabControl(subPatternTabControl, _patternAgent, _patternInfo, _milCameraDisplay, _fovInfo);
        }

        private void AddSubPatternTabControl(TabControl subPatternTabControl) {
            // Four sub tabs, with ids 1 through 4, follow the main tab, which makes five tabs in
            // all.
            for (int subPatternId = 1; subPatternId < 5; subPatternId++) {
                PatternInfo patternInfo;
                PatternIndex patternIndex = PatternAgentBase.GetSubPatternIndex(_patternInfo, subPatternId);
                // A stored sub-pattern is edited as it is. Otherwise a clone of the main pattern
                // is shown with the sub id set, and its description gets a suffix: for id 3,
                // "Mark" becomes "Mark_3".
                if (_patternAgent.IsPatternExist(patternIndex)) {
                    patternInfo = _patternAgent.GetPatternInfo(patternIndex);
                } else {
                    patternInfo = _patternInfo.Clone() as PatternInfo;
                    patternInfo.SetPatternSubId(subPatternId);
                    patternInfo.Description += string.Format("_{0}", subPatternId);
                }
                AddPatternTabControl(subPatternTabControl, _patternAgent, patternInfo, _milCameraDisplay, _fovInfo);
            }
        }

        private void AddPatternTabControl(TabControl subPatternTabControl, PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milCameraDisplay, FovInfo fovInfo) {
            PatternMatchingSettingView patternMatchingSettingView = new PatternMatchingSettingView{
                DataContext = new PatternMatchingSettingViewModel(patternAgent, patternInfo, milCameraDisplay, fovInfo)
            };
            // The tab header is the pattern's sub id, so the main tab shows the main pattern's own
            // sub id.
            TabItem matchingTabItem = new TabItem { 
                Header = patternInfo.GetPatternSubId().ToString(), 
                Content = patternMatchingSettingView
            };
            matchingTabItem.Style = FindResource("styleSubMenuRootTabItem") as Style;
            subPatternTabControl.Items.Add(matchingTabItem);
        }

        public void SetTitle() {
            Title = WINDOW_TITLE;
        }

        public void ResetPosition() {
            // The ratios 0.6 and 0.15 are passed to WindowUtil to place the window relative to the
            // main window.
            Left = WindowUtil.GetLeftWithRatioOnMainWindow(0.6);
            Top = WindowUtil.GetTopWithRatioOnMainWindow(0.15);
        }
    }
}
