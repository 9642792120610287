// Stand-in for the host platform's key/value field (AuroraUIComponent.UserControls): an editable value box.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace AuroraUIComponent.UserControls
{
    public class UCKeyValue : UserControl
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(UCKeyValue),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>What the box holds: a number typed in, or whatever a binding sets.</summary>
        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public UCKeyValue()
        {
            var box = new TextBox { MinWidth = 60, Margin = new Thickness(2) };
            box.SetBinding(TextBox.TextProperty, new Binding(nameof(Value))
            {
                Source = this,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });
            Content = box;
        }
    }
}
