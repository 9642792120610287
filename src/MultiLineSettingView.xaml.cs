/*
 * Code-behind for the multi-line settings view. It keeps the four dependencies and forwards
 * visibility changes to CMD_VisibleChanged when the DataContext is a MultiLineSettingViewModel. It
 * also fills gridMultiLineParamSettingViews with a vertical stack of ten line panels, each with
 * its own view model and a line index from 0 to 9.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using VisionCommon;

namespace MilUI
{
    /// <summary>
    /// MultiLineSettingView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MultiLineSettingView : System.Windows.Controls.UserControl
    {
        PatternAgentBase _patternAgent;
        PatternInfo _patternInfo;
        CameraDisplay _cameraDisplay;
        FovInfo _fovInfo;
        public MultiLineSettingView(PatternAgentBase patternAgent, PatternInfo patternInfo, CameraDisplay cameraDisplay, FovInfo fovInfo)
        {
            _patternAgent = patternAgent;
            _patternInfo = patternInfo;
            _cameraDisplay = cameraDisplay;
            _fovInfo = fovInfo;

            InitializeComponent();
            // The ?. skips the call when DataContext is not that view model. e.NewValue is the
            // boxed bool that VisibleChanged casts.
            IsVisibleChanged += (s, e) => (DataContext as MultiLineSettingViewModel)?.CMD_VisibleChanged.Execute(e.NewValue);
            CreateView();
        }

        private void CreateView()
        {
            // An empty grid is required, so calling this a second time adds no second stack.
            if (gridMultiLineParamSettingViews.Children.Count == 0)
            {
                StackPanel stackPanel = new StackPanel { Orientation = Orientation.Vertical,Margin = new Thickness(5) };
                for (int i = 0; i < 10; i++)
                {
                    var view = new MultiLineParamSettingView(_patternAgent, _patternInfo, _cameraDisplay, _fovInfo, i);
                    // Each panel gets its own view model, but all ten share the same agent,
                    // pattern info and display.
                    view.DataContext = new MultiLineParamSettingViewModel(_patternAgent,_patternInfo, _cameraDisplay, _fovInfo,i);

                    stackPanel.Children.Add(view);
                }
                gridMultiLineParamSettingViews.Children.Add(stackPanel);

            }
        }
    }
}
