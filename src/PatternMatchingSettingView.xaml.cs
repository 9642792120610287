/*
 * WPF control code-behind that hands each visibility change to a command on its view model.
 */
using System.Windows;
using System.Windows.Controls;

namespace MilUI
{
    public partial class PatternMatchingSettingView : UserControl
    {
        public PatternMatchingSettingView()
        {
            InitializeComponent();
            // Passes the new IsVisible value as a boxed bool, and does nothing when DataContext is
            // not that view model.
            IsVisibleChanged += (s, e) => (DataContext as PatternMatchingSettingViewModel)?.CMD_VisibleChanged.Execute(e.NewValue);
        }
    }
}
