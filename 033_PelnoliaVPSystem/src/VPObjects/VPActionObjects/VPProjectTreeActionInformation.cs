using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
  /// <summary>
  /// Class for current VPItemBase ItemInformation for tree item in tree system.
  /// </summary>
  [Serializable]
  public abstract class VPProjectTreeActionInformation : IVPProjectTreeActionInformation
  {
    #region IVPProjectTreeActionInformation Implementations

    /// <summary>
    /// Gets or sets the type of the VPItemBase item ExportType.
    /// </summary>
    /// <value>
    /// The type of the item ExportType.
    /// </value>
    [XmlAttribute("ProjectTreeActionType")]
    public EVPProjectTreeActionType ProjectTreeActionType { get; set; }

    /// <summary>
    /// Gets the serialized item.
    /// </summary>
    /// <value>
    /// The serialized item.
    /// </value>
    [XmlIgnore]
    public IList<XDocument> SerializedDataObjects { get; }

    /// <summary>
    /// Gets or sets the deserialized item.
    /// </summary>
    /// <value>
    /// The deserialized item.
    /// </value>
    [XmlIgnore]
    public List<IVPItemDataObject> DeserializedDataObjects { get; set; }

    #endregion

    #region ctor

    /// <summary>
    /// Both lists start empty, never null. SerializedDataObjects has no setter, so callers add to
    /// this same list instead of replacing it.
    /// </summary>
    protected VPProjectTreeActionInformation()
    {
      SerializedDataObjects = new List<XDocument>();
      DeserializedDataObjects = new List<IVPItemDataObject>();
    }

    #endregion
  }
}
