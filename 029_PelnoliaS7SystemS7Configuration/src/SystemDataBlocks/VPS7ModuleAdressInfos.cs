using System.Collections.ObjectModel;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// Module address entries of a parameter section, in the order they are written.
    /// </summary>
    public class VPS7ModuleAdressInfos : Collection<VPS7ModuleAdressInfo>
    {
    }
}
