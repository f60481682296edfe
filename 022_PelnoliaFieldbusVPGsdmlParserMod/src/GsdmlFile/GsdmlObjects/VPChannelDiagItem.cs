namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    using System;

    /// <summary>
    /// Represent a VPChannelDiagItem.
    /// </summary>
    internal class VPChannelDiagItem : VPGsdmlObject
    {
        /// <summary>
        /// Gets or sets the name text id.
        /// </summary>
        /// <value> value </value>
        public string NameTextId { get; set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value> value </value>
        public string Name
        {
            get
            {
                // Resolved on every read. Nothing is cached.
                return this.OwnerGsdmlFile.GetText(this.NameTextId);
            }
        }

        /// <summary>
        /// Gets or sets the help text id.
        /// </summary>
        /// <value> value </value>
        public string HelpTextId { get; set; }

        /// <summary>
        /// Gets the help.
        /// </summary>
        /// <value> value </value>
        public string Help
        {
            get
            {
                return this.OwnerGsdmlFile.GetText(this.HelpTextId);
            }
        }

        /// <summary>
        /// Gets or sets the type of the error.
        /// </summary>
        /// <value> value </value>
        public UInt16 ErrorType { get; set; }

        /// <summary>
        /// Gets or sets the state of the maintenance alarm.
        /// </summary>
        /// <value> value </value>
        public string MaintenanceAlarmState { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPChannelDiagItem" /> class.
        /// </summary>
        /// <param name="owner"> The owner object </param>
        public VPChannelDiagItem(VPGsdmlFile owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Parses this instance.
        /// </summary>
        /// <returns>
        /// Parse is success.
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

            // Name and Help elements are optional here. A missing one passes null into
            // GetAttribute, and no presence check is made before the lookup.
            var nameElement = SelectElement(this.RootObject, "Name");
            this.NameTextId = GetAttribute(nameElement, "TextId");

            var helpElement = SelectElement(this.RootObject, "Help");
            this.HelpTextId = GetAttribute(helpElement, "TextId");

            // ErrorType is read without a presence check, so a missing attribute gets whatever
            // default GetAttributeAsUint16 returns.
            this.ErrorType = GetAttributeAsUint16(this.RootObject, "ErrorType");
            this.MaintenanceAlarmState = GetAttribute(this.RootObject, "MaintenanceAlarmState");
            return true;
        }
    }
}
