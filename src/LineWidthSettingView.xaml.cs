using Aurora.View;
using MilPattern;
using System.Windows.Controls;

namespace MilUI
{
    /// <summary>
    /// LineWidthSettingView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class LineWidthSettingView : UserControl
    {
        /// <summary>
        /// 생성자
        /// </summary>
        public LineWidthSettingView()
        {
            // Builds the two line blocks declared in the XAML; the named fields stay null until
            // this runs.
            InitializeComponent();
            IsVisibleChanged += (s, e) => (DataContext as LineWidthSettingViewModel)?.CMD_VisibleChanged.Execute(e.NewValue);
        }
    }

}
