/*
 * Empty marker base that the reflection helper uses to recognize nested blocks.
 */
namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks
{

    public abstract class VPSdbPropertiesBase
    {
    }
}
