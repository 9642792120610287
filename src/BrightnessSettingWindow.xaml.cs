/*
 * Hosts brightness pattern settings in a window, showing either one settings view or a tab control
 * of views, one per pattern. Each view gets its own BrightnessSettingViewModel over the same
 * agent, display and field-of-view info, differing only in its PatternInfo. The choice between a
 * single view and tabs depends only on PatternConstants.IsSubPatternSupport for the brightness
 * type. It is made once in the constructor, after the title is set.
 */
using System.Windows;
using System.Windows.Controls;
using VisionCommon;

namespace MilUI
{
    /// <summary>
    /// BrightnessSettingWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class BrightnessSettingWindow : Window, IPatternSettingWindow
    {
        PatternAgentBase _patternAgent;
        PatternInfo _patternInfo;
        CameraDisplay _milCameraDisplay;
        FovInfo _fovInfo;

        public string WINDOW_TITLE
        {
            get
            {
                return "Brightness";
            }
        }
        public BrightnessSettingWindow(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milCameraDisplay, FovInfo fovInfo)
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
            if (PatternConstants.IsSubPatternSupport(ePatternType.Brightness))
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
            Grid root = new Grid();
            var view = new BrightnessSettingView() { DataContext = new BrightnessSettingViewModel(_patternAgent, _patternInfo, _milCameraDisplay, _fovInfo) };
            root.Children.Add(view);
            brightnessSettingScrollViewer.Content = root;
        }

        void CreateSubPatternView()
        {
            // 1. TabControl 추가
            TabControl subPatternTabControl = new TabControl();
            // FindResource throws when the style key is not found among the window's or
            // application's resources.
            subPatternTabControl.Style = FindResource("styleSubPatternTabControl") as Style;
            // 2-1. Main TabItem 추가
            AddMainPatternTabControl(subPatternTabControl);
            // 2-1. Sub TabItem 추가
            AddSubPatternTabControl(subPatternTabControl);

            brightnessSettingScrollViewer.Content = subPatternTabControl;
        }
        void AddMainPatternTabControl(TabControl subPatternTabControl)
        {
            AddPatternTabControl(subPatternTabControl, _patternAgent, _patternInfo, _milCameraDisplay, _fovInfo);
        }
        void AddSubPatternTabControl(TabControl subPatternTabControl)
        {
            // Sub ids 1 to 4 give four sub tabs after the main tab, five tabs in all.
            for (int subPatternId = 1; subPatternId < 5; subPatternId++)
            {
                PatternInfo patternInfo;
                var subPatternIndex = PatternAgentBase.GetSubPatternIndex(_patternInfo, subPatternId);
                // A registered sub pattern uses the agent's stored info. Otherwise a clone of the
                // main info gets the sub id and a "_n" suffix on Description (for example "_2" for
                // id 2), so an unregistered sub pattern still has a tab.
                if (_patternAgent.IsPatternExist(subPatternIndex))
                {
                    patternInfo = _patternAgent.GetPatternInfo(subPatternIndex);
                }
                else
                {
                    patternInfo = _patternInfo.Clone() as PatternInfo;
                    patternInfo.SetPatternSubId(subPatternId);
                    patternInfo.Description += string.Format("_{0}", subPatternId);
                }

                AddPatternTabControl(subPatternTabControl, _patternAgent, patternInfo, _milCameraDisplay, _fovInfo);
            }
        }
        void AddPatternTabControl(TabControl subPatternTabControl, PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milCameraDisplay, FovInfo fovInfo)
        {
            var view = new BrightnessSettingView() { DataContext = new BrightnessSettingViewModel(patternAgent, patternInfo, milCameraDisplay, fovInfo) } ;
            // The tab header is the pattern's sub id as text, so the main tab shows whatever sub
            // id the main PatternInfo carries.
            var subTabItem = new TabItem() { Header = patternInfo.GetPatternSubId().ToString(), Content = view };
            subTabItem.Style = FindResource("styleSubMenuRootTabItem") as Style;
            subPatternTabControl.Items.Add(subTabItem);
        }

        public void SetTitle()
        {
            Title = WINDOW_TITLE;
        }

        public void ResetPosition()
        {
            // The position is computed by WindowUtil from ratios of the main window, 0.6 for left
            // and 0.15 for top.
            Left = WindowUtil.GetLeftWithRatioOnMainWindow(0.6);
            Top = WindowUtil.GetTopWithRatioOnMainWindow(0.15);
        }
    }
}
