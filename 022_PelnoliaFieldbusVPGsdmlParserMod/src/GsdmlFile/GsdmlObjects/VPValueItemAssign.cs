using System.Linq;
using Pelnolia.S7System.S7Configuration.ExternalDefinitions;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    /// <summary>
    /// Assignment segment of <c>ValueItem</c>
    /// </summary>
    internal class VPValueItemAssign : VPGsdmlObject, IVPExternalParameterValueAssign
    {
        /// <summary>
        /// Text reference in text section of gsdml file.
        /// </summary>
        public string TextId { get; set; }

        /// <summary>
        /// Text in text section of gsdml file.
        /// </summary>
        public string Text => OwnerGsdmlFile.GetText(TextId);
        /// <summary>
        /// Raw content from gsdml file.
        /// </summary>
        public string RawContent { get; set; }

        /// <summary>
        /// Ctor of <see cref="VPValueItemAssign"/> under node <paramref name="owner"/>
        /// </summary>
        /// <param name="owner">owner node of type <see cref="VPGsdmlFile"/></param>
        public VPValueItemAssign(VPGsdmlFile owner) : base(owner)
        {
        }

        /// <summary>
        /// <see cref="VPGsdmlObject.Parse"/>
        /// </summary>
        /// <returns></returns>
        public override bool Parse()
        {
            if (!base.Parse())
            {
                return false;
            }
            if (RootObject == null)
            {
                return false;
            }

            TextId = GetAttribute(RootObject, "TextId");
            // Content is kept as a raw string. VPParameterDataItemRef parses it as a double to
            // derive its bounds.
            RawContent = GetAttribute(RootObject,"Content");

            return true;

        }
    }
}
