using System;
using System.Windows.Data;
using MilCommon;

namespace MilUI
{
    public class ForegroundColorConverter : IValueConverter
    {
        #region Implements IValueConverter

        /// <summary>
        /// Checked when the bound colour equals the parameter colour, which suits one radio button
        /// per colour.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (eMilForegroundColor)value == (eMilForegroundColor)parameter;
        }

        /// <summary>
        /// Returns the parameter as the new value when the button is checked; unchecking writes nothing.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (bool)value ? parameter : Binding.DoNothing;
        }

        #endregion
    }
}
