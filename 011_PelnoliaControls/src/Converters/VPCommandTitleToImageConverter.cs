/*
 * Builds a 16 by 16 Image control for an IVPCommandTitle. Its source comes from the icon manager
 * when ImageId is positive and from ImagePath otherwise. Null gives null and non-title values pass
 * unchanged. An empty path, or any exception while building the Uri or the bitmap, gives null, so
 * the target shows no image instead of failing. The static Instance lets bindings share one
 * converter.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Pelnolia.Icons;
using Pelnolia.VPSystem.VPManagement.CommandManagement;

namespace Pelnolia.Controls.Converters
{
    /// <summary>
    /// This class can be used to convert an addinframework VPCommandTitle to an Image-Control. 
    /// When the access to an image is not possible you will not see any Image
    /// </summary>
    public class VPCommandTitleToImageConverter : IValueConverter
    {
        public static VPCommandTitleToImageConverter Instance = new VPCommandTitleToImageConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            if (!(value is IVPCommandTitle commandTitle))
            {
                return value;
            }

            var imagePath = commandTitle.ImagePath;
            // A positive ImageId replaces ImagePath with the icon manager's path even when that
            // path is empty, which then returns null below.
            if (commandTitle.ImageId > 0)
            {
                imagePath = VPUiIconManager.Instance.GetPathById(commandTitle.ImageId);
            }

            if (string.IsNullOrEmpty(imagePath))
            {
                return null;
            }

            try
            {
                // A fresh Image is built on every call, so no control instance is handed to two
                // binding targets.
                var image = new Image
                {
                    Width = 16,
                    Height = 16
                };

                var src = new BitmapImage();
                src.BeginInit();
                src.UriSource = new Uri(imagePath, UriKind.RelativeOrAbsolute);
                src.EndInit();

                image.Source = src;
                return image;
            }
            catch (Exception)
            {
                Debug.WriteLine("Converter not able to load image:" + imagePath);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
