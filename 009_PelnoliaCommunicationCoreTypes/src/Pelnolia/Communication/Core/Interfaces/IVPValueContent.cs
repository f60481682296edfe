using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Communication.Core.Interfaces
{
    /// <summary>
    /// The content of an <see cref="IVPValue"/> as it goes into a telegram.
    /// </summary>
    public interface IVPValueContent : IVPValueBase
    {
    }
}
