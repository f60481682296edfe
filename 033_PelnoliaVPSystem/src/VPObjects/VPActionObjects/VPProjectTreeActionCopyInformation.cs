using System.Xml.Serialization;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
  /// <summary>
  /// Information for copy action in project tree
  /// </summary>
  [XmlRoot(ElementName = "ProjectTreeCopyAction")]
  public class VPProjectTreeActionCopyInformation : VPProjectTreeActionInformation, IVPProjectTreeActionCopyInformation
  {
    #region ctor
    /// <summary>
    /// The type is fixed to Copy so the serialized action always reports itself as a copy.
    /// </summary>
    public VPProjectTreeActionCopyInformation() : base()
    {
      ProjectTreeActionType = EVPProjectTreeActionType.Copy;
      // Starts from the first value of the enum until the copy logic sets the real content type.
      ElementContentType = default(EVPElementContentType);
      WereDIsCopied = false;
    }
    #endregion

    #region IVPProjectTreeActionCopyInformation implementations

    /// <summary>
    /// Gets or sets a value indicating whether [was multi selection].
    /// </summary>
    /// <value>
    /// <c>true</c> if [was multi selection]; otherwise, <c>false</c>.
    /// </value>
    [XmlAttribute]
    public bool WasMultiSelection { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [were all elements copied which were selected].
    /// </summary>
    /// <value>
    /// <c>true</c> if [were all elements copied which were selected]; otherwise, <c>false</c>.
    /// </value>
    [XmlAttribute]
    public bool WereAllElementsCopiedWhichWereSelected { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [was DB is copied].
    /// </summary>
    /// <value>
    /// <c>true</c> if [was DB is copied]; otherwise, <c>false</c>.
    /// </value>
    [XmlAttribute]
    public bool WereDIsCopied { get; set; }

    /// <summary>
    /// Gets or sets the type of the element.
    /// </summary>
    /// <value>
    /// The type of the element.
    /// </value>
    [XmlAttribute("ElementContentType")]
    public EVPElementContentType ElementContentType { get; set; }

    #endregion
  }
}
