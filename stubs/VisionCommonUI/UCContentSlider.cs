// Stand-in for the vision framework UI's labelled slider (VisionCommonUI): a label, a slider and a value box on one value.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace VisionCommonUI
{
    public class UCContentSlider : UserControl
    {
        public static readonly DependencyProperty KeyNameProperty =
            DependencyProperty.Register(nameof(KeyName), typeof(string), typeof(UCContentSlider), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(UCContentSlider), new PropertyMetadata(0.0));
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(UCContentSlider), new PropertyMetadata(100.0));
        public static readonly DependencyProperty KeyValueProperty =
            DependencyProperty.Register(nameof(KeyValue), typeof(double), typeof(UCContentSlider),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnKeyValueChanged));

        /// <summary>Raised whenever KeyValue changes (slider drag, value box, or code); the args are SliderChangedEventArgs.</summary>
        public event EventHandler SliderChangedEvent;

        public string KeyName
        {
            get { return (string)GetValue(KeyNameProperty); }
            set { SetValue(KeyNameProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double KeyValue
        {
            get { return (double)GetValue(KeyValueProperty); }
            set { SetValue(KeyValueProperty, value); }
        }

        public UCContentSlider()
        {
            var label = new TextBlock { MinWidth = 80, Margin = new Thickness(2), VerticalAlignment = VerticalAlignment.Center };
            label.SetBinding(TextBlock.TextProperty, new Binding(nameof(KeyName)) { Source = this });

            var slider = new Slider { Width = 150, Margin = new Thickness(2), VerticalAlignment = VerticalAlignment.Center };
            slider.SetBinding(RangeBase.MinimumProperty, new Binding(nameof(Minimum)) { Source = this });
            slider.SetBinding(RangeBase.MaximumProperty, new Binding(nameof(Maximum)) { Source = this });
            slider.SetBinding(RangeBase.ValueProperty, new Binding(nameof(KeyValue)) { Source = this, Mode = BindingMode.TwoWay });

            // The typed value is taken on Enter or when the box loses focus; the slider clamps it to the range.
            var valueBox = new TextBox { Width = 60, Margin = new Thickness(2), VerticalAlignment = VerticalAlignment.Center };
            valueBox.SetBinding(TextBox.TextProperty, new Binding(nameof(KeyValue)) { Source = this, Mode = BindingMode.TwoWay, StringFormat = "0.##" });
            valueBox.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    valueBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                }
            };

            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(label);
            panel.Children.Add(slider);
            panel.Children.Add(valueBox);
            Content = panel;
        }

        private static void OnKeyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (UCContentSlider)d;
            control.SliderChangedEvent?.Invoke(control, new SliderChangedEventArgs((double)e.NewValue));
        }
    }
}
