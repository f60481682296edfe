/*
 * Factory contract returning a block monitoring buffer per compiler type.
 */
using Pelnolia.S7System.Enumeration;

namespace Pelnolia.S7System.Interfaces
{
    public interface IVPS7BlockMonitoringBufferFactory
    {
        IVPS7BlockMonitoringBuffer CreateBuffer(EVPS7CompilerType compilerType);
    }
}
