/*
 * Hands out one shared factory that builds the monitoring buffer for a compiler type: Awl gets the
 * statement-list buffer and Scl gets the SCL buffer.
 */
using System;

using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;

namespace Pelnolia.S7System.OnlineManagement
{
    public class VPS7BlockMonitoringBufferFactory : IVPS7BlockMonitoringBufferFactory
    {
        #region property and field region

        /// <summary>
        /// Lazy creates the instance on the first read of Instance. Its default mode lets only one
        /// thread run the constructor.
        /// </summary>
        private static readonly Lazy<IVPS7BlockMonitoringBufferFactory> LazyInstance = new Lazy<IVPS7BlockMonitoringBufferFactory>(() => new VPS7BlockMonitoringBufferFactory());

        public static IVPS7BlockMonitoringBufferFactory Instance { get { return LazyInstance.Value; } }

        #endregion

        #region construction and initialization

        internal VPS7BlockMonitoringBufferFactory()
        {
        }

        #endregion

        #region methods

        IVPS7BlockMonitoringBuffer IVPS7BlockMonitoringBufferFactory.CreateBuffer(EVPS7CompilerType compilerType)
        {
            switch (compilerType)
            {
                case EVPS7CompilerType.Awl:
                    return new VPAwlBlockMonitoringBuffer();
                case EVPS7CompilerType.Scl:
                    return new VPSclBlockMonitoringBuffer();
                default:
                    // Any other compiler type throws NotSupportedException naming that value.
                    throw new NotSupportedException($"Could not create an instance of '{nameof(IVPS7BlockMonitoringBuffer)}' for compiler of type '{compilerType}'");
            }
        }

        #endregion
    }
}
