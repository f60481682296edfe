using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace EcViewModel
{
    /// <summary>
    /// Converts icon bytes of device descriptions to images once: the same byte array (many
    /// devices share the image of their group or vendor) gives the same image.
    /// </summary>
    public class EcIconCache
    {
        private static readonly EcIconCache _instance = new EcIconCache();
        private readonly Dictionary<byte[], BitmapImage> _images = new Dictionary<byte[], BitmapImage>();

        public static EcIconCache Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Null for no data or data that is no image.
        /// </summary>
        public BitmapImage ArrayToImage(byte[] data)
        {
            if (data == null)
                return null;
            lock (_images)
            {
                BitmapImage image;
                if (!_images.TryGetValue(data, out image))
                {
                    image = EcUtility.ArrayToImage(data);
                    _images[data] = image;
                }
                return image;
            }
        }
    }
}
