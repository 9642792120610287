/*
 * Code-behind for the edge settings view; whenever its visibility changes it hands the new bool
 * value to the view model's CMD_VisibleChanged command.
 */
using System.Windows.Controls;

namespace MilUI
{
    /// <summary>
    /// EdgeSettingView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class EdgeSettingView : UserControl
    {
        #region 생성자 / 소멸자
        public EdgeSettingView()
        {
            InitializeComponent();
            IsVisibleChanged += (s, e) => (DataContext as EdgeSettingViewModel)?.CMD_VisibleChanged.Execute(e.NewValue);
        }
        #endregion
    }
}
