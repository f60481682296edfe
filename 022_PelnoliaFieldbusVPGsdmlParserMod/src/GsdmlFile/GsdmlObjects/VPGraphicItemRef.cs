/*
 * Reads a graphic reference, meaning its Type and GraphicItemTarget attributes, from a
 * caller-supplied RootObject. The GraphicItem property resolves the target on each read through
 * the owning file's GetGraphic and yields null when there is no owning file.
 */
namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    internal class VPGraphicItemRef: VPGsdmlObject
    {
        public VPGraphicItemRef(VPGsdmlFile owner) : base(owner)
        { 
        }

        /// <summary>
        /// Parse the Xml-Element.
        /// </summary>
        /// <returns>True, if the XmlElement of the graphic item reference is set</returns>
        public override bool Parse()
        {
            if (!base.Parse())
                return false;

            if (this.RootObject == null)
                return false;

            // Kept as raw attribute text; no check against allowed values is made here.
            this.TypeDefinition = GetAttribute(this.RootObject, "Type");
            this.GraphicItemTarget = GetAttribute(this.RootObject, "GraphicItemTarget");
            return true;
        }

        public string TypeDefinition { get; set; }

        public string GraphicItemTarget { get; set; }

        public VPGraphicItem GraphicItem
        {
            get
            {
                if (this.OwnerGsdmlFile == null)
                    return null;

                return this.OwnerGsdmlFile.GetGraphic(this.GraphicItemTarget);
            }
        }
    }
}
