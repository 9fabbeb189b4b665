/*
 * Two bool value converters for bindings: one negates in both directions, and the other turns a
 * bool into a label opacity and works one way only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace AlleTia.Tasks.Converters
{
    public class InverseBooleanConverter : IValueConverter
    {
        /// <summary>
        /// A null or non-bool value throws at the cast.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(bool)value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(bool)value;
    }

    /// <summary>
    /// true (недоступно, идёт вход) - полупрозрачный, false - непрозрачный.
    /// </summary>
    public class BoolToLabelOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (bool)value ? 0.5 : 1.0;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
