/*
 * Holds a hardware configuration, checks it with an init flag returning success, and can be
 * cleared.
 */
using Pelnolia.S7System.S7Configuration.Implementations;

namespace Pelnolia.S7System.S7Configuration
{
    public interface IVPSdbManager
    {
        VPS7HardwareConfiguration HardwareConfiguration { get; set; }

        bool CheckConfiguration(bool init);
        void Clear();
    }
}
