/*
 * Hosts one or more ShapeModelSettingView pages in a scroll viewer. If the shape model finder
 * pattern type supports sub patterns, it builds a tab control holding the main pattern and sub ids
 * 1 to 4, each with its own ShapeModelSettingViewModel; otherwise it shows a single view in a
 * grid. A sub pattern that is not registered yet gets a clone of the main PatternInfo with its sub
 * id and a suffixed description, so its view model starts in the unregistered state. ResetPosition
 * places the window relative to the main window.
 */
using Aurora.View;
using Matrox.MatroxImagingLibrary;
using System.Windows;
using System.Windows.Controls;
using VisionCommon;
using AuroraDataType = Aurora.Api.DataType;

namespace MilUI
{
    /// <summary>
    /// ShapeModelSettingWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ShapeModelSettingWindow : Window, IPatternSettingWindow
    {
        private PatternAgentBase _patternAgent;
        private PatternInfo _patternInfo;
        CameraDisplay _milCameraDisplay;
        FovInfo _fovInfo;

        /// <summary>
        /// A fixed title string, applied by SetTitle.
        /// </summary>
        public string WINDOW_TITLE => "Shape Model Finder";


        public ShapeModelSettingWindow(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milCameraDisplay, FovInfo fovInfo)
        {
            InitializeComponent();
            
            _patternAgent = patternAgent;
            _patternInfo = patternInfo;
            _milCameraDisplay = milCameraDisplay;
            _fovInfo = fovInfo;

            SetTitle();
            // CreateView must follow InitializeComponent because it fills
            // shapeModelSettingScrollViewer, which the XAML creates.
            CreateView();            
        }

        private void CreateView()
        {
            // The layout depends on the pattern type, not on this pattern, so every window of this
            // class gets the same layout.
            if (PatternConstants.IsSubPatternSupport(ePatternType.SHAPE_MODEL_FINDER))
                CreateSubPatternView();
            else
                CreateSinglePatternView();
        }

        private void CreateSinglePatternView()
        {
            Grid grid = new Grid();

            ShapeModelSettingView shapeModelSettingView = new ShapeModelSettingView();
            // Each view gets its own view model built from the same agent, camera display and FOV.
            ShapeModelSettingViewModel shapeModelSettingViewModel = new ShapeModelSettingViewModel(_patternAgent, _patternInfo, _milCameraDisplay, _fovInfo);
            shapeModelSettingView.DataContext = shapeModelSettingViewModel;
            grid.Children.Add(shapeModelSettingView);

            shapeModelSettingScrollViewer.Content = grid;
        }

        private void CreateSubPatternView()
        {
            TabControl subPatternTabControl = new TabControl();
            // FindResource throws if the key is not found in scope, so the style keys must exist
            // in the window's resources or above.
            subPatternTabControl.Style = FindResource("styleSubPatternTabControl") as Style;

            AddMainPatternTabControl(subPatternTabControl);
            AddSubPatternTabControl(subPatternTabControl);            

            shapeModelSettingScrollViewer.Content = subPatternTabControl;
        }

        private void AddMainPatternTabControl(TabControl subPatternTabControl)
        {
            AddPatternTabControl(subPatternTabControl, _patternAgent, _patternInfo, _milCameraDisplay, _fovInfo);         
        }

        private void AddSubPatternTabControl(TabControl subPatternTabControl)
        {
            // Sub ids 1 to 4, which together with the main pattern tab gives five tabs.
            for (int subPatternId = 1; subPatternId < 5; ++subPatternId)
            {
                PatternInfo subPatternInfo;
                PatternIndex patternIndex = PatternAgentBase.GetSubPatternIndex(_patternInfo, subPatternId);
                if (_patternAgent.IsPatternExist(patternIndex))
                {
                     subPatternInfo = _patternAgent.GetPatternInfo(patternIndex);
                }
                else
                {
                    subPatternInfo = _patternInfo.Clone() as PatternInfo;
                    subPatternInfo.SetPatternSubId(subPatternId);
                    // For a main description of Mark and sub id 2, the new sub pattern is
                    // described as Mark_2.
                    subPatternInfo.Description = _patternInfo.Description + $"_{subPatternId}";
                }

                AddPatternTabControl(subPatternTabControl, _patternAgent, subPatternInfo, _milCameraDisplay, _fovInfo);
            }
        }

        private void AddPatternTabControl(TabControl subPatternTabControl, PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay milCameraDisplay, FovInfo fovInfo)
        {
            ShapeModelSettingView shapeModelSettingView = new ShapeModelSettingView();
            ShapeModelSettingViewModel shapeModelSettingViewModel = new ShapeModelSettingViewModel(patternAgent, patternInfo, milCameraDisplay, fovInfo);
            shapeModelSettingView.DataContext = shapeModelSettingViewModel;

            TabItem tab = new TabItem()
            {
                Header = patternInfo.GetPatternSubId().ToString(),
                Content = shapeModelSettingView
            };
            tab.Style = FindResource("styleSubMenuRootTabItem") as Style;
            subPatternTabControl.Items.Add(tab);
        }


        public void SetTitle()
        {
            this.Title = WINDOW_TITLE;
        }

        public void ResetPosition()
        {
            // WindowUtil gives the left edge at ratio 0.6 and the top edge at ratio 0.1 of the
            // main window.
            this.Left = WindowUtil.GetLeftWithRatioOnMainWindow(0.6);
            this.Top = WindowUtil.GetTopWithRatioOnMainWindow(0.1);
        }
    }
}
