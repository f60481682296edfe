using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// A file referenced by an ESI device and its parsed content.
    /// </summary>
    public class EcEsiReference
    {
        public string Filename { get; set; }

        public XPathNavigator XmlNode { get; set; }

        /// <summary>
        /// Object dictionary of a referenced EDS file.
        /// </summary>
        public EcInfoOd EdsOd { get; set; }
    }
}
