/*
 * WPF multi-value converter that picks an overlay part's visibility from a fit flag, the control
 * width and the part's name; converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MilUI
{
    public class ViewTypeToVisibilityConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            
            // Fit stays true when the first value is a reference type, such as an unset binding
            // value; only value types are cast to bool.
            bool fit = true;

            if(value[0].GetType().IsValueType)
            {
                fit = (bool)value[0];
            }
           

            // Width is parsed from its string form using the current culture.
            double width = Double.Parse(value[1].ToString());
            string name = value[2].ToString();
            
            // Above 300, only DisplayName and Buttons show. At 300 or less with fit, DisplayName
            // and ExpandBtn show; without fit this is reversed. Example: width 250, fit false and
            // name Buttons give Visible.
            if(width > 300)
            {
                if(name == "DisplayName" || name == "Buttons")
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
            else
            {
                if(fit)
                {
                    if(name == "DisplayName" || name == "ExpandBtn")
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }
                else
                {
                    if(name == "DisplayName" || name == "ExpandBtn")
                    {
                        return Visibility.Collapsed;
                    }
                    else
                    {
                        return Visibility.Visible;
                    }
                }
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
