/*
 * Exposes one shared static instance of an otherwise empty manager class.
 */
namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations
{
    public class VPInternalGsdmlFileManager
    {
        public static VPInternalGsdmlFileManager Instance = new VPInternalGsdmlFileManager();
    }
}
