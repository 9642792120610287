/*
 * Hosts ImageModelSettingView pages for one image-model pattern. When sub patterns are supported
 * for this type, it builds a tab control with a tab for the main pattern followed by tabs for sub
 * ids 1 to 4; otherwise a single view fills the scroll viewer. Each view gets its own
 * ImageModelSettingViewModel over the same agent, camera display and FOV.
 */
using System.Windows;
using System.Windows.Controls;
using VisionCommon;

namespace MilUI
{
    public partial class ImageModelSettingWindow : Window, IPatternSettingWindow
    {
        public string WINDOW_TITLE => "Image Model Finder";

        PatternAgentBase _patternAgent = null;
        PatternInfo _patternInfo = null;
        CameraDisplay _milCameraDisplay = null;
        FovInfo _fovInfo;

        public ImageModelSettingWindow(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milCameraDisplay, FovInfo fovInfo)
        {
            InitializeComponent();
            _patternAgent = patternAgent;
            _patternInfo = patternInfo;
            _milCameraDisplay = milCameraDisplay;
            _fovInfo = fovInfo;
            SetTitle();
            CreateView();
        }

        void CreateView()
        {
            // The layout depends on the pattern type, not on whether this pattern already has sub
            // patterns.
            if (PatternConstants.IsSubPatternSupport(ePatternType.ImageModelFinder))
            {
                CreateSubPatternView();
            }
            else
            {
                CreateSinglePatternView();
            }
        }

        void CreateSinglePatternView()
        {
            Grid grid = new Grid();
            ImageModelSettingView iomSettingView = new ImageModelSettingView()
            {
                DataContext = new ImageModelSettingViewModel(_patternAgent, _patternInfo, _milCameraDisplay, _fovInfo)
            };
            grid.Children.Add(iomSettingView);

            imageModelSettingScrollViewer.Content = grid;
        }

        void CreateSubPatternView()
        {
            var subPatternTabControl = new TabControl();

            subPatternTabControl.Style = this.FindResource("styleSubPatternTabControl") as Style;

            AddMainPatternTabControl(subPatternTabControl);
            AddSubPatternTabControl(subPatternTabControl);

            imageModelSettingScrollViewer.Content = subPatternTabControl;
        }

        void AddMainPatternTabControl(TabControl subPatternTabControl)
        {
            AddPatternTabControl(subPatternTabControl, _patternAgent, _patternInfo, _milCameraDisplay, _fovInfo);
        }

        void AddSubPatternTabControl(TabControl subPatternTabControl)
        {
            // The ids run from 1 to 4, giving four sub-pattern tabs after the main tab.
            for (int subPatternId = 1; subPatternId < 5; subPatternId++)
            {
                PatternInfo subPatternInfo = null;
                PatternIndex subPatternIndex = PatternAgentBase.GetSubPatternIndex(_patternInfo, subPatternId);
                // A registered sub pattern uses its stored info. Otherwise the main info is cloned
                // with the sub id and a description suffix, so "Top" with id 2 becomes "Top_2".
                // Nothing is registered here; that happens through the page's Create command.
                if (_patternAgent.IsPatternExist(subPatternIndex))
                {
                    subPatternInfo = _patternAgent.GetPatternInfo(subPatternIndex);
                }
                else
                {
                    subPatternInfo = _patternInfo.Clone() as PatternInfo;
                    subPatternInfo.SetPatternSubId(subPatternId);
                    subPatternInfo.Description += "_" + subPatternId;
                }

                AddPatternTabControl(subPatternTabControl, _patternAgent, subPatternInfo, _milCameraDisplay, _fovInfo);
            }
        }

        void AddPatternTabControl(TabControl subPatternTabControl, PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milCameraDisplay, FovInfo fovInfo)
        {
            ImageModelSettingView iomSettingView = new ImageModelSettingView()
            {
                DataContext = new ImageModelSettingViewModel(patternAgent, patternInfo, milCameraDisplay, fovInfo)
            };

            // The header is the pattern's sub id as text, so the main pattern's tab shows its own
            // sub id.
            TabItem ti = new TabItem() { Header = patternInfo.GetPatternSubId().ToString(), Content = iomSettingView };

            // FindResource throws if the style key is missing from the resources in scope.
            ti.Style = this.FindResource("styleSubMenuRootTabItem") as Style;

            subPatternTabControl.Items.Add(ti);
        }

        public void SetTitle()
        {
            this.Title = WINDOW_TITLE;
        }

        public void ResetPosition()
        {
            // A ratio of 0.6 places this window further right on the main window than the mask
            // window, which uses 0.1.
            Left = WindowUtil.GetLeftWithRatioOnMainWindow(0.6);
            Top = WindowUtil.GetTopWithRatioOnMainWindow(0.1);
        }
    }
}
