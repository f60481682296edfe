using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Interface that defines a specific library.
    /// </summary>
    public interface IVPLibrary :
        IVPExchangeable
    {
        /// <summary>
        /// Read-only name of the library.
        /// </summary>
        string Name { get; }

        bool IsProtected { get; set; }

        bool IsLinked { get; set; }
    }
}
