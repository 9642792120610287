/*
 * Hosts the Blob settings panel and forwards each visibility change, as a boxed bool, to the view
 * model's CMD_VisibleChanged command.
 */
using System.Windows.Controls;

namespace MilUI
{
    /// <summary>
    /// BlobSettingView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class BlobSettingView : UserControl
    {
        public BlobSettingView()
        {
            InitializeComponent();
            IsVisibleChanged += (s, e) => (DataContext as BlobSettingViewModel)?.CMD_VisibleChanged.Execute(e.NewValue);
        }
    }
}
