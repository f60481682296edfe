/*
 * Exposes the code unit that a plugin editor is bound to, read-only.
 */
namespace Pelnolia.S7System.Interfaces
{
    public interface IVPCodeUnitEditorPlugin
    {
        IVPCodeUnit CodeUnit { get; }
    }
}
