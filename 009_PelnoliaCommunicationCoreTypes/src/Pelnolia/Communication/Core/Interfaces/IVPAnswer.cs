using System.Collections.Generic;

namespace Pelnolia.Communication.Core.Interfaces
{
    /// <summary>
    /// Answer telegram of the device; its values are kept by parameter name.
    /// </summary>
    public interface IVPAnswer
    {
        IDictionary<string, IVPParam> Parameters { get; }
    }
}
