/*
 * Hosts an ImageMaskView in a window for one pattern. The constructor sets the title, builds the
 * view from the given pattern agent and pattern info, links the view back to this window and adds
 * it to gridImageMaskView. The view is disposed as soon as the window starts closing.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using VisionCommon;

namespace MilUI
{
    public partial class ImageMaskViewWindow : Window, IPatternSettingWindow
    {
        public string WINDOW_TITLE => "Mask Window";
        ImageMaskView _imageMaskView;

        public ImageMaskViewWindow(PatternAgentBase patternAgent, PatternInfo patternInfo)
        {
            InitializeComponent();
            SetTitle();
            CreateView(patternAgent, patternInfo);
        }

        public void SetTitle()
        {
            this.Title = WINDOW_TITLE;
        }

        public void CreateView(PatternAgentBase patternAgent, PatternInfo patternInfo)
        {
            _imageMaskView = new ImageMaskView(patternAgent, patternInfo);
            // The view gets its host window before it is added to the grid.
            _imageMaskView.ParentWindow = this;
            gridImageMaskView.Children.Add(_imageMaskView);
        }

        public void ResetPosition()
        {
            // A ratio of 0.1 on both axes places this window near the main window's top-left, as
            // computed by WindowUtil.
            Left = WindowUtil.GetLeftWithRatioOnMainWindow(0.1);
            Top = WindowUtil.GetTopWithRatioOnMainWindow(0.1);
        }

        /// <summary>
        /// The mask view is disposed only when this window starts closing.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            _imageMaskView.Dispose();
        }
    }
}
