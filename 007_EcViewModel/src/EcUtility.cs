using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace EcViewModel
{
    /// <summary>
    /// Converts icon bytes (as stored in device descriptions) to images and back.
    /// </summary>
    public static class EcUtility
    {
        /// <summary>
        /// Returns null for no data or data that is no image.
        /// </summary>
        public static BitmapImage ArrayToImage(this byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }
            try
            {
                var image = new BitmapImage();
                using (var stream = new MemoryStream(data))
                {
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = stream;
                    image.EndInit();
                }
                image.Freeze();
                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Encodes an image as PNG; null for no image.
        /// </summary>
        public static byte[] ArrayFromImage(BitmapSource image)
        {
            if (image == null)
            {
                return null;
            }
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }
    }
}
