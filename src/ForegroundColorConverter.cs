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
        /// Returns the parameter as the new value whatever the state, so unchecking a button also
        /// writes its colour.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return parameter;
        }

        #endregion
    }
}
