using System;
using System.Windows.Data;
using MilPattern;

namespace MilUI
{
    public class PolarityConverter : IValueConverter
    {
        /// <summary>
        /// True when the bound polarity matches the parameter, for one radio button per polarity.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (ePolarity)value == (ePolarity)parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Parses the parameter text into the target enum type, so the parameter must be a
            // valid member name. Unchecking a button writes nothing.
            return (bool)value ? Enum.Parse(targetType, parameter.ToString()) : Binding.DoNothing;
        }
    }
}
