/*
 * Creates a code analyzer for a source code provider type, given the code and a symbolic cache.
 */
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;

namespace Pelnolia.S7System.Consistency.CodeAnalyzer
{
    public interface IVPCodeAnalyzerFactory
    {
        IVPCodeAnalyzer CreateCodeAnalyzer(EVPSourceCodeProviderType sourceCodeProviderType, IVPS7Code s7Code, IVPSymbolicCache symbolicCache);
    }
}
