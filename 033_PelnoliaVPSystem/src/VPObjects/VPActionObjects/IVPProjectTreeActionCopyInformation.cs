namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using Pelnolia.VPSystem.VPTypes.Enumeration;

    /// <summary>
    /// Describes the ProjectTree copy actions.
    /// </summary>
    public interface IVPProjectTreeActionCopyInformation : IVPProjectTreeActionInformation
    {
        /// <summary>
        /// Gets or sets the type of the element content.
        /// </summary>
        EVPElementContentType ElementContentType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [was multi selection].
        /// </summary>
        bool WasMultiSelection { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [were all elements copied which were selected].
        /// </summary>
        bool WereAllElementsCopiedWhichWereSelected { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [were Did copied].
        /// </summary>
        bool WereDIsCopied { get; set; }
    }
}
