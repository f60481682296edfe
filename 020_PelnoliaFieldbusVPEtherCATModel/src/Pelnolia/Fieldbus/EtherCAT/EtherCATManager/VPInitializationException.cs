/*
 * An exception type that carries only a message and adds no state of its own.
 */
using System;

namespace Pelnolia.Fieldbus.EtherCAT.EtherCATManager
{
    public class VPInitializationException :Exception
    {
        public VPInitializationException(string message)
            :base(message)
        {

        }
    }
}
