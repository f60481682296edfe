/*
 * Code symbol provider that also accepts raw SCL ASCII source text.
 */
namespace Pelnolia.S7System.Interfaces
{
    public interface IVPAsciiSourceProviderScl : IVPCodeSymbolProvider
    {
        void SetRawAsciiSource(string ascii);
    }
}
