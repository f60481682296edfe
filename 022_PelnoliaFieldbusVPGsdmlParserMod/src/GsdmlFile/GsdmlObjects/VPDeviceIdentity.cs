/*
 * Finds the DeviceIdentity element anywhere under ProfileBody in the owning file's document and
 * reads its vendor and device IDs, info text ID and vendor name as strings. It also exposes
 * numeric views of the IDs and resolves the info text through the owning file. Parse locates its
 * own element by XPath, matching on local names so that any namespace prefix is accepted.
 */
using Pelnolia.VPSystem.VPFunctions;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    public class VPDeviceIdentity: VPGsdmlObject
    {
        public VPDeviceIdentity(VPGsdmlFile owner) : base(owner)
        { 
        }

        /// <summary>
        /// Parse the Xml-Element.
        /// The DeviceIdentity ist unter .../ProfileBody/DeviceIdentity
        /// </summary>
        /// <returns>True, if XmlElement for the device identity is found</returns>
        public override bool Parse()
        {
            if (!base.Parse())
                return false;

            // Assumes the owning file and its document root exist; the base parse is the only
            // check made before this point.
            this.RootObject = this.OwnerGsdmlFile.GsdmlDocument.Root.XPathSelectElement("//*[local-name()='ProfileBody']//*[local-name()='DeviceIdentity']");
            if (this.RootObject == null)
                return false;

            this.VendorId = GetAttribute(this.RootObject, "VendorID");
            this.DeviceId = GetAttribute(this.RootObject, "DeviceID");

            XElement infotextnode = SelectElement(this.RootObject,"InfoText");
            this.InfoTextId = GetAttribute(infotextnode, "TextId");

            XElement vendoridnode = SelectElement(this.RootObject,"VendorName");
            this.VendorName = GetAttribute(vendoridnode, "Value");
            return true;
        }

        public string VendorId { get; set; }

        public string DeviceId { get; set; }

        public string InfoTextId { get; set; }

        /// <summary>
        /// Looked up through the owning file's GetText on every read rather than stored.
        /// </summary>
        public string InfoText {
            get
            {
                return this.OwnerGsdmlFile.GetText(this.InfoTextId);
            }
        }

        public string VendorName { get; set; }

        /// <summary>
        /// The cast to ushort keeps only the low 16 bits in the default unchecked context, so the
        /// IDs are meant to fit in 0..65535.
        /// </summary>
        public ushort VendorIdAsValue => (ushort) VPStringHelper.AnyStringToInt(VendorId);

        public ushort DeviceIdAsValue => (ushort) VPStringHelper.AnyStringToInt(DeviceId);
    }
}
