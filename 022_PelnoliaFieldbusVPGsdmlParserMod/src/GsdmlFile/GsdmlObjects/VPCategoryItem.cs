namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    using System.Xml.Linq;

    /// <summary>
    /// Represent to category item object.
    /// </summary>
    public class VPCategoryItem : VPGsdmlObject
    {
        /// <summary>
        /// Gets or sets the Id.
        /// </summary>
        /// <value> module id string </value>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the text id.
        /// </summary>
        /// <value> text id string </value>
        public string TextId { get; set; }

        /// <summary>
        /// Gets or sets the info text id.
        /// </summary>
        /// <value> info text id string </value>
        public string InfoTextId { get; set; }

        /// <summary>
        /// Gets the string filed with the text depending on the language.
        /// </summary>
        /// <value> text </value>
        public string Text
        {
            get
            {
                return this.OwnerGsdmlFile.GetText(this.TextId);
            }
        }

        /// <summary>
        /// Gets the string field with the info text depending on the language.
        /// </summary>
        /// <value> Info text </value>
        public string InfoText
        {
            get
            {
                return this.OwnerGsdmlFile.GetText(this.InfoTextId);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPCategoryItem" /> class.
        /// </summary>
        /// <param name="owner"> The owner object </param>
        public VPCategoryItem(VPGsdmlFile owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Parses this instance.
        /// </summary>
        /// <returns>
        /// Returns FALSE if it fails otherwise TRUE.
        /// </returns>
        public override bool Parse()
        {
            if (!base.Parse())
            {
                return false;
            }

            if (this.RootObject == null)
            {
                return false;
            }

            this.Id = GetAttribute(this.RootObject, "ID");
            this.TextId = GetAttribute(this.RootObject, "TextId");

            // When InfoText is absent, infoText is null and goes straight into GetAttribute.
            // InfoTextId then depends on how that helper treats a null element.
            XElement infoText = SelectElement(this.RootObject, "InfoText");
            this.InfoTextId = GetAttribute(infoText, "TextId");

            return true;
        }
    }
}
