/*
 * Builds the edge finder settings window. If the Edge type supports sub patterns, it shows a tab
 * control with the main pattern followed by sub patterns 1 to 4; otherwise it shows a single
 * settings view. Each tab or view gets its own EdgeSettingView and EdgeSettingViewModel, and all
 * of them share one pattern agent, camera display and FOV. A sub pattern the agent does not know
 * yet gets a cloned PatternInfo, which exists only in its view model until it is created there.
 */
using System.Windows;
using System.Windows.Controls;

using VisionCommon;
using MilPattern;
using MilCommon;


namespace MilUI
{
    /// <summary>
    /// EdgeSetting.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class EdgeSettingWindow : Window, IPatternSettingWindow
    {
        #region 멤버 변수
        private PatternAgentBase _patternAgent;
        private PatternInfo _patternInfo;
        private CameraDisplay _milCameraDisplay;
        private FovInfo _fovInfo;
        #endregion


        #region VisionCommon.IPatternSettingWindow 인터페이스 구현

        public string WINDOW_TITLE { get => "Edge Finder"; }

        #endregion

        #region 생성자/소멸자
        public EdgeSettingWindow(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milCameraDisplay, FovInfo fovInfo)
        {
            InitializeComponent();
            _patternAgent = patternAgent;
            _patternInfo = patternInfo;
            _milCameraDisplay = milCameraDisplay;
            _fovInfo = fovInfo;
            // The fields must be set before CreateView, which reads them to build the view models.
            SetTitle();
            CreateView();

        }
        #endregion
        #region Private 함수
        private void CreateView()
        {
            if (PatternConstants.IsSubPatternSupport(ePatternType.Edge) == true)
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
            Grid control = new Grid();
            EdgeSettingView view = new EdgeSettingView()
            {
                DataContext = new EdgeSettingViewModel(_patternAgent, _patternInfo, _milCameraDisplay, _fovInfo)
            };
            control.Children.Add(view);

            edgeSettingScrollViewer.Content = control;
        }
        private void CreateSubPatternView()
        {
            TabControl subPatternTabControl = new TabControl();
            subPatternTabControl.Style = (this.FindResource("styleSubPatternTabControl") as Style);

            AddMainPatternTabControl(subPatternTabControl);
            AddSubPatternTabControl(subPatternTabControl);

            edgeSettingScrollViewer.Content = subPatternTabControl;
        }
        private void AddMainPatternTabControl(TabControl subPatternTabControl)
        {
            AddPatternTabControl(subPatternTabControl, _patternAgent, _patternInfo, _milCameraDisplay, _fovInfo);
        }
        private void AddSubPatternTabControl(TabControl subPatternTabControl)
        {
            // The end bound is exclusive, so sub ids 1, 2, 3 and 4 get tabs.
            const int startSubPatternId = 1;
            const int endSubPatternId = 5;

            for (int subPatternId = startSubPatternId; subPatternId < endSubPatternId; subPatternId++)
            {
                PatternInfo subPatternInfo = null;
                PatternIndex subPatternIndex = PatternAgentBase.GetSubPatternIndex(_patternInfo, subPatternId);

                // A registered sub pattern is shown with the agent's stored info.
                if (_patternAgent.IsPatternExist(subPatternIndex) == true)
                {
                    subPatternInfo = _patternAgent.GetPatternInfo(subPatternIndex);
                }
                else
                {
                    // An unregistered one starts as a clone of the main pattern with its sub id
                    // replaced and its description suffixed, e.g. "Align" with id 3 becomes
                    // "Align_3".
                    subPatternInfo = _patternInfo.Clone() as PatternInfo;
                    subPatternInfo.SetPatternSubId(subPatternId);

                    subPatternInfo.Description += string.Format("_{0}", subPatternId);
                }
                AddPatternTabControl(subPatternTabControl, _patternAgent, subPatternInfo, _milCameraDisplay, _fovInfo);
            }
        }
        private void AddPatternTabControl(TabControl subPatternTabControl, PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milCameraDisplay, FovInfo fovInfo)
        {
            EdgeSettingView view = new EdgeSettingView()
            {
                DataContext = new EdgeSettingViewModel(patternAgent, patternInfo, milCameraDisplay, fovInfo)
            };

            // The header is the sub id, so the main pattern's tab shows its own sub id ahead of 1
            // to 4.
            TabItem subPatternTabItem = new TabItem
            {
                Header = patternInfo.GetPatternSubId().ToString(),
                Content = view
            };
            // FindResource searches this window's resources and their parents and throws if the
            // key is not found.
            subPatternTabItem.Style = (this.FindResource("styleSubMenuRootTabItem") as Style);

            subPatternTabControl.Items.Add(subPatternTabItem);
        }
        #endregion

        #region 함수 - VisionCommon.IPatternSettingWindow 인터페이스 구현
        public void SetTitle()
        {
            this.Title = WINDOW_TITLE;
        }
        public void ResetPosition()
        {
            // Same placement as the caliper window: 60% across and 20% down the main window.
            this.Left = VisionCommon.WindowUtil.GetLeftWithRatioOnMainWindow(0.6);
            this.Top = VisionCommon.WindowUtil.GetTopWithRatioOnMainWindow(0.2);
        }
        #endregion

    }
}
