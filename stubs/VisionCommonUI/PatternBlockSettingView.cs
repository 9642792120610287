// Stand-in for the vision framework UI's pattern block view (VisionCommonUI): one line block of a line intersection / line width pattern.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using MilVisionCommonUI.Pattern;

namespace VisionCommonUI
{
    /// <summary>
    /// A header and a combo box. Under a registration view model the combo box lists its
    /// BlockPatterns and writes the chosen line pattern id to BlockPatternId1 or BlockPatternId2, by
    /// the grid column the view sits in (first column: line 1). With a PatternBlockSettingViewModel as
    /// DataContext it shows which block of which pattern it is.
    /// </summary>
    public class PatternBlockSettingView : UserControl
    {
        private readonly TextBlock _header = new TextBlock { Margin = new Thickness(2) };
        private readonly ComboBox _comboBox = new ComboBox { MinWidth = 80, Margin = new Thickness(2) };

        public PatternBlockSettingView()
        {
            var panel = new StackPanel();
            panel.Children.Add(_header);
            panel.Children.Add(_comboBox);
            Content = panel;
            Loaded += (s, e) => BindBlock();
            DataContextChanged += (s, e) => BindBlock();
        }

        private void BindBlock()
        {
            if (DataContext is PatternBlockSettingViewModel blockVM)
            {
                _header.Text = $"Line {blockVM.BlockNo} of pattern {blockVM.PatternInfo?.GetPatternId()}";
                _comboBox.Visibility = Visibility.Collapsed;
                return;
            }
            int blockNo = Grid.GetColumn(this) + 1;
            _header.Text = $"Line {blockNo}";
            _comboBox.Visibility = Visibility.Visible;
            _comboBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("BlockPatterns"));
            _comboBox.SetBinding(Selector.SelectedItemProperty, new Binding($"BlockPatternId{blockNo}") { Mode = BindingMode.TwoWay });
        }
    }
}
