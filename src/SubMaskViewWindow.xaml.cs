/*
 * Hosts a SubMaskView as a pattern settings window. The constructor sets the fixed title, then
 * builds the view for the given pattern agent and pattern and puts it in the window's grid. The
 * view gets this window as its ParentWindow so that it can close it. ResetPosition places the
 * window relative to the main window, and closing disposes the view.
 */
using System.Windows;
using VisionCommon;

namespace MilUI
{
    public partial class SubMaskViewWindow : Window, IPatternSettingWindow
    {
        SubMaskView _subMaskView;

        #region Public Property
        public string WINDOW_TITLE { get => "Sub-Pattern Mask Window"; }
        #endregion

        #region Constructor
        public SubMaskViewWindow(PatternAgentBase patternAgent, PatternInfo patternInfo)
        {
            InitializeComponent();

            SetTitle();

            CreateView(patternAgent, patternInfo);
        }
        #endregion

        #region IPatternSettingWindow 멤버
        public void SetTitle()
        {
            this.Title = WINDOW_TITLE;
        }

        public void CreateView(PatternAgentBase patternAgent, PatternInfo patternInfo)
        {
            _subMaskView = new SubMaskView(patternAgent, patternInfo);
            // Set before the view is shown so its buttons can close this window.
            _subMaskView.ParentWindow = this;
            this.gridSubMaskView.Children.Add(_subMaskView);
        }

        public void ResetPosition()
        {
            // Centred-ish placement at 40% across and 40% down relative to the main window.
            this.Left = WindowUtil.GetLeftWithRatioOnMainWindow(0.4);
            this.Top = WindowUtil.GetTopWithRatioOnMainWindow(0.4);
        }
        #endregion

        /// <summary>
        /// Disposes the view on every close request without cancelling, then raises Closing for
        /// subscribers.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // _subMaskView is always assigned by the constructor's CreateView call, so it is not
            // null here.
            _subMaskView.Dispose();
            base.OnClosing(e);
        }
    }
}
