/*
 * ASCII stream create, extract, load and set operations, plus source and meta-source generation,
 * where toIec defaults to true.
 */
namespace Pelnolia.S7System.Interfaces
{
    public interface IS7AsciiSerialize
    {
        string CreateAsciiStream();
        bool ExtractAsciiStream(string ascii);
        bool LoadAsciiStream(string ascii);
        string CreateAsciiSource(bool withSymbolic, bool toIec = true);
        bool CreateMetaSource();
        void SetAsciiStream(string ascii);
    }
}
