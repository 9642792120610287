/*
 * Hosts the registration view and binds it to a new RegisterPatternViewModel for the given agent
 * and pattern, after InitializeComponent has created the view.
 */
using System.Windows;
using VisionCommon;

namespace MilUI {
    public partial class RegisterPatternWindow : Window, IPatternSettingWindow {
        public string WINDOW_TITLE => "Pattern Registration";

        public RegisterPatternWindow(PatternAgentBase patternAgent, PatternInfo patternInfo) {
            InitializeComponent();
            SetTitle();
            registerPatternView.DataContext = new RegisterPatternViewModel(patternAgent, patternInfo);
        }
        
        public void SetTitle() {
            Title = WINDOW_TITLE;
        }

        public void ResetPosition() {
            // This uses the same horizontal ratio as the setting window but sits lower, at 0.4.
            Left = WindowUtil.GetLeftWithRatioOnMainWindow(0.6);
            Top = WindowUtil.GetTopWithRatioOnMainWindow(0.4);
        }
    }
}
