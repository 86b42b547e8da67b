/*
 * WPF binding converter that turns a bool into a brush: true gives solid black and false a dark
 * grey (RGB 75, 77, 85). Converting back throws, so bindings using it must be one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace DorvaDor.Converters
{
    public class BrushColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var inputVal = (bool)value;

            return inputVal ? new SolidColorBrush(Colors.Black) : new SolidColorBrush(Color.FromRgb(75, 77, 85));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
