using Aurora.View;
using System.Windows.Controls;

namespace MilUI
{
    /// <summary>
    /// LineSettingPatternBlockView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class LineSettingPatternBlockView : UserControl
    {
        public LineSettingPatternBlockView()
        {
            // Loads the XAML: the line's LineSettingView, which takes this view's DataContext.
            InitializeComponent();
        }

    }
}
