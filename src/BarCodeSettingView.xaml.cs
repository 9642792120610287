/*
 * Hosts the bar code setting controls and passes each visibility change, as its new bool value, to
 * the view model's visible-changed command.
 */
using System.Windows;
using System.Windows.Controls;

namespace MilUI
{
    /// <summary>
    /// BarCodeSettingView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class BarCodeSettingView : UserControl
    {
        public BarCodeSettingView()
        {
            InitializeComponent();
            IsVisibleChanged += (s, e) => (DataContext as BarCodeSettingViewModel)?.CMD_VisibleChanged.Execute(e.NewValue);
        }

    }
}
