using System.Xml.XPath;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    /// <summary>
    /// One Device function object refers too one Bus interface.
    /// </summary>
    public class VPDeviceFunction: VPGsdmlObject
    {
        public VPDeviceFunction(VPGsdmlFile owner) : base(owner)
        { 
        }

        /// <summary>
        /// Parse the Xml-Element.
        /// The DeviceFunction ist unter .../ProfileBody/DeviceFunction
        /// </summary>
        /// <returns>True, if documentroot is available and XmlElement for the device function is found</returns>
        public override bool Parse()
        {
            // Fails when the base parse fails, there is no owner file, or its document has no
            // root.
            if (!base.Parse()||(this.OwnerGsdmlFile== null)|| (this.OwnerGsdmlFile.GsdmlDocument.Root == null))
                return false;

            // local-name() matching ignores the XML namespace; the first DeviceFunction under any
            // ProfileBody is used.
            this.RootObject = this.OwnerGsdmlFile.GsdmlDocument.Root.XPathSelectElement("//*[local-name()='ProfileBody']//*[local-name()='DeviceFunction']");
            if (this.RootObject == null)
                return false;

            // If there is no Family element, root is passed on as it comes back from
            // SelectElement; the family values depend on how GetAttribute treats it.
            var root = SelectElement(this.RootObject,"Family");
            this.MainFamily = GetAttribute(root, "MainFamily");
            this.ProductFamily = GetAttribute(root, "ProductFamily");
            return true;
        }

        public string MainFamily { get; set; }
        public string ProductFamily { get; set; }
    }
}
