/*
 * Forwards each visibility change of the brightness view to its view model's visibility command,
 * and does nothing when the DataContext is another type.
 */
using System.Windows.Controls;

namespace MilUI
{
    /// <summary>
    /// BrightnessSettingView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class BrightnessSettingView : UserControl
    {
        public BrightnessSettingView()
        {
            InitializeComponent();
            IsVisibleChanged += (s, e) => (DataContext as BrightnessSettingViewModel)?.CMD_VisibleChanged.Execute(e.NewValue);
        }
    }
}
