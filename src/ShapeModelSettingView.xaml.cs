using System.Windows;
using System.Windows.Controls;

namespace MilUI
{
    /// <summary>
    /// ShapeModelSettingView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ShapeModelSettingView : UserControl
    {
        /// <summary>
        /// ShapeModelSettingWindow sets a ShapeModelSettingViewModel as DataContext; visibility
        /// changes run its CMD_VisibleChanged.
        /// </summary>
        public ShapeModelSettingView()
        {
            InitializeComponent();
            IsVisibleChanged += (s, e) => (DataContext as ShapeModelSettingViewModel)?.CMD_VisibleChanged.Execute(e.NewValue);
        }
    }
}
