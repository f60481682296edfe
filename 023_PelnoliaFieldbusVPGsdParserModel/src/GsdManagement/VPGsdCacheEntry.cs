/*
 * Wraps one XElement from the GSD cache and exposes its attributes as read-only properties, each
 * read from the element again on every access. Entries can form a tree through OwnerEntry and
 * SubEntries, and both are set from outside. Apart from the element, the only state kept is a
 * decoded BitmapImage: Image builds it lazily from a base64 "image" attribute, and CreateNewImage
 * rebuilds and replaces it.
 */
namespace Pelnolia.Fieldbus.VPGsdParser.Model.GsdManagement
{
    using System;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Media.Imaging;
    using System.Xml.Linq;
    using Pelnolia.VPSystem.VPFunctions;

    public class VPGsdCacheEntry
    {
        /// <summary>
        /// Cache shared by Image and CreateNewImage; it stays null until an image attribute has
        /// been decoded.
        /// </summary>
        private BitmapImage _image;

        public VPGsdCacheEntry OwnerEntry { get; set; }

        /// <summary>
        /// Every attribute property reads from this element, so assigning another element changes
        /// their values at once, but an already cached image is kept.
        /// </summary>
        public XElement Entry { get; set; }

        /// <summary>
        /// Returns Guid.Empty when GetAttribute gives null for "id"; any other text goes to
        /// Guid.Parse, which throws FormatException if it is not a GUID, for example an empty
        /// string.
        /// </summary>
        public Guid Id
        {
            get
            {
                if (VPXmlFunctions.GetAttribute(this.Entry, "id") != null)
                {
                    return Guid.Parse(VPXmlFunctions.GetAttribute(this.Entry, "id"));
                }

                return Guid.Empty;
            }
        }

        public string Name
        {
            get
            {
                return VPXmlFunctions.GetAttribute(this.Entry, "name");
            }
        }

        public string Order
        {
            get
            {
                return VPXmlFunctions.GetAttribute(this.Entry, "order");
            }
        }

        public string Vendor
        {
            get
            {
                return VPXmlFunctions.GetAttribute(this.Entry, "vendor");
            }
        }

        public string Type
        {
            get
            {
                return VPXmlFunctions.GetAttribute(this.Entry, "type");
            }
        }

        public string Family
        {
            get
            {
                return VPXmlFunctions.GetAttribute(this.Entry, "family");
            }
        }

        public string GsdVersion
        {
            get
            {
                return VPXmlFunctions.GetAttribute(this.Entry, "gsdVersion");
            }
        }

        public string File
        {
            get
            {
                return VPXmlFunctions.GetAttribute(this.Entry, "file");
            }
        }

        public string Language // gsd language (fr,...)
        {
            get
            {
                return VPXmlFunctions.GetAttribute(this.Entry, "language");
            }
        }

        public string LanguageId // gsd languageId  (0407,0409,...)
        {
            get
            {
                return VPXmlFunctions.GetAttribute(this.Entry, "languageId");
            }
        }

        public string Description
        {
            get
            {
                return VPXmlFunctions.GetAttribute(this.Entry, "description");
            }
        }

        /// <summary>
        /// Decodes only on first access, and later reads return the same instance. When the
        /// attribute is null or empty nothing is cached, so each read checks again and returns
        /// null.
        /// </summary>
        public BitmapImage Image
        {
            get
            {
                if (this._image == null)
                {
                    if (!string.IsNullOrEmpty(VPXmlFunctions.GetAttribute(this.Entry, "image")))
                    {
                        // Convert.FromBase64String throws FormatException for text that is not
                        // valid base64.
                        MemoryStream imgstream = new MemoryStream(Convert.FromBase64String(
                            VPXmlFunctions.GetAttribute(this.Entry, "image")));

                        BitmapImage bimg = new BitmapImage();
                        bimg.BeginInit();
                        bimg.StreamSource = imgstream;
                        // OnLoad makes EndInit read the whole stream into the bitmap, so the
                        // bitmap no longer depends on the stream.
                        bimg.CacheOption = BitmapCacheOption.OnLoad;
                        bimg.EndInit();

                        this._image = bimg;
                        return this._image;
                    }

                    return null;
                }

                return this._image;
            }
        }

        public Collection<VPGsdCacheEntry> SubEntries { get; set; }

        /// <summary>
        /// Unlike Image, this always decodes a fresh bitmap and overwrites the cached one, so the
        /// next Image read returns the new instance. Without an image attribute it returns null and
        /// leaves the cache unchanged.
        /// </summary>
        public BitmapImage CreateNewImage()
        {
            if (!string.IsNullOrEmpty(VPXmlFunctions.GetAttribute(this.Entry, "image")))
            {
                MemoryStream imgstream = new MemoryStream(
                    Convert.FromBase64String(VPXmlFunctions.GetAttribute(this.Entry, "image")));

                BitmapImage bimg = new BitmapImage();
                bimg.BeginInit();
                bimg.StreamSource = imgstream;
                bimg.CacheOption = BitmapCacheOption.OnLoad;
                bimg.EndInit();

                this._image = bimg;
                return this._image;
            }

            return null;
        }
    }
}
