namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using System.Collections.Generic;
    using System.Xml.Linq;
    using Pelnolia.VPSystem.VPObjects.VPData;
    using Pelnolia.VPSystem.VPTypes.Enumeration;

    /// <summary>
    /// Describes the ProjectTree action information.
    /// </summary>
    public interface IVPProjectTreeActionInformation
    {
        /// <summary>
        /// Gets or sets the type of the project tree action.
        /// </summary>
        EVPProjectTreeActionType ProjectTreeActionType { get; set; }

        /// <summary>
        /// Gets the serialized data objects structure.
        /// </summary>
        IList<XDocument> SerializedDataObjects { get; }

        /// <summary>
        /// Gets or sets the deserialized data objects.
        /// </summary>
        List<IVPItemDataObject> DeserializedDataObjects { get; set; }
    }
}
