/*
 * Holds one graphic entry of the GSDML file. Parse reads the ID and GraphicFile attributes from a
 * RootObject the caller must set, and returns false if that element is missing or the base parse
 * fails.
 */
namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    internal class VPGraphicItem: VPGsdmlObject
    {
        public VPGraphicItem(VPGsdmlFile owner) : base(owner)
        { 
        }

        /// <summary>
        /// Parse the Xml-Element.
        /// </summary>
        /// <returns>True, if the XmlElement of the graphic item is set</returns>
        public override bool Parse()
        {
            if (!base.Parse())
                return false;

            if (this.RootObject == null)
                return false;

            this.GraphicItemId = GetAttribute(this.RootObject, "ID");
            this.GraphicFile = GetAttribute(this.RootObject, "GraphicFile");
            return true;
        }

        public string GraphicItemId { get; set; }

        public string GraphicFile { get; set; }

    }
}
