using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Pelnolia.Controls.Converters
{
    ///<summary>
    /// Converts a Nullable Boolean to a Brush. True = first, False = second, Null = third
    ///</summary>
    public class VPBooleanToBrushConverter : IValueConverter
    {
        ///<summary>
        /// Converts a Nullable Boolean to a Brush. True = first, False = second, Null = third
        ///</summary>
        ///<param name="value">This parameter needs to be of type Nullable Boolean</param>
        ///<param name="targetType">unused option</param>
        ///<param name="parameter">
        /// Takes an array of brushes via the use of the args parameter. More than three brushes is not allowed
        /// </param>
        ///<param name="culture">unused option</param>
        ///<returns>If args has 2 brushes, args[2] is not required. You can also specifiy 3 brushes.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a bool becomes null here and takes the null branch instead of
            // failing.
            bool? boolean = value as bool?;
            var brushes = parameter as Brush[];
            // The parameter must be a Brush array with at least two entries. Otherwise every
            // conversion throws, whatever the value is.
            if (brushes == null || brushes.Length < 2)
            {
                throw new ArgumentException("You must provide at least 2 brushes for the converter parameter");
            }

            if (!boolean.HasValue) //null parameter
            {
                // With two brushes, null falls back to the false brush. With three or more, the
                // third is used, e.g. {Green, Red, Gray} gives Gray. Entries after the third are
                // never read.
                return brushes.Length != 2 ? brushes[2] : brushes[1];
            }

            return boolean.Value ? brushes[0] : brushes[1];
        }

        ///<summary>
        /// Not supported.
        ///</summary>
        ///<param name="value"></param>
        ///<param name="targetType"></param>
        ///<param name="parameter"></param>
        ///<param name="culture"></param>
        ///<returns></returns>
        ///<exception cref="NotImplementedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
