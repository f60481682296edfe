using System;
using EcResources;
using EcEniEngine;
using Logger = EcResources.Logger;


namespace EcCore
{
    //!
    /*!
    This Class provide's access to all resources of a Ads over Ethernet (AoE) slave, you can create it by using the
    static Create method with the device or a slave as input parameter.
    */
    public class EcSlaveDiagAoe
    {
        /// <summary>
        /// Every transfer goes through this slave's device master unit and uses the slave's address
        /// as the routing key.
        /// </summary>
        private readonly EcSlave _slave;

        #region Public Properties

        /// <summary>
        /// Stays null when the master reports no net id at creation; the value is still passed
        /// unchanged to every read and write.
        /// </summary>
        public string NetId { get; set; }

        #endregion
        #region Constructor

        private EcSlaveDiagAoe(EcSlave slave)
        {
            _slave = slave;
        }

        #endregion

        #region Public methods

        public static EcSlaveDiagAoe Create(EcSlave slave)
        {
            if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveDiagAoe: slave is null!")) return null;

            var aoe = new EcSlaveDiagAoe(slave);
            string netId;
            // A failed net id lookup does not fail creation; the instance is still returned, just
            // without a net id.
            if (slave.Device.MasterUnit.AoeGetSlaveNetId(slave.Address, out netId))
            {
                aoe.NetId = netId;
            }
            return aoe;
        }

        /// <summary>
        /// Read from an aoe slave.
        /// </summary>
        /// <param name="targetPort">The target port.</param>
        /// <param name="indexGroup">he index group.</param>
        /// <param name="indexOffset">The index offset.</param>
        /// <param name="dataLength">Length of the data.</param>
        /// <param name="data">The read data.</param>
        /// <param name="errorCode">The error code.</param>
        /// <param name="cmdResult">The cmd result.</param>
        /// <returns></returns>
        public bool Read(ushort targetPort, uint indexGroup, uint indexOffset, uint dataLength, out byte[] data, out uint errorCode, out uint cmdResult)
        {
            // The buffer is sized to the requested length so the master can fill it; on failure
            // the caller still gets this full-size buffer.
            data = new byte[dataLength];
            uint outLength;
            if (_slave.Device.MasterUnit.AoeRead(_slave.Address, NetId, targetPort, indexGroup, indexOffset, dataLength, data, out outLength, out errorCode, out cmdResult))
            {
                //resize to readed read data size from out parameter -> same semantic then sdo or eeprom read api
                byte[] dataCopy = new byte[outLength];
                // Trims to the length actually returned, so a request of 100 bytes answered with
                // 12 yields a 12-byte array.
                Array.Copy(data, 0, dataCopy, 0, outLength);
                data = dataCopy;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Write to an aoe slave.
        /// </summary>
        /// <param name="targetPort">The target port.</param>
        /// <param name="indexGroup">The index group.</param>
        /// <param name="indexOffset">The index offset.</param>
        /// <param name="data">The data.</param>
        /// <param name="errorCode">The error code.</param>
        /// <param name="cmdResult">The cmd result.</param>
        /// <returns></returns>
        public bool Write(ushort targetPort, uint indexGroup, uint indexOffset, byte[] data, out uint errorCode, out uint cmdResult)
        {
            // The write length always comes from the array itself, so data must not be null.
            if (_slave.Device.MasterUnit.AoeWrite(_slave.Address, NetId, targetPort, indexGroup, indexOffset, (uint)data.Length, data, out errorCode, out cmdResult))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads from and writes to an aoe slave.
        /// </summary>
        /// <param name="targetPort">The target port.</param>
        /// <param name="indexGroup">The index group.</param>
        /// <param name="indexOffset">The index offset.</param>
        /// <param name="readDataLength">Length of the read data.</param>
        /// <param name="data">The data.</param>
        /// <param name="errorCode">The error code.</param>
        /// <param name="cmdResult">The cmd result.</param>
        /// <returns></returns>
        public bool ReadWrite(ushort targetPort, uint indexGroup, uint indexOffset, uint readDataLength, ref byte[] data, out uint errorCode, out uint cmdResult)
        {
            // Captured before any resize so the request carries the caller's write length, not the
            // enlarged buffer length.
            uint writeDataLength = (uint)data.Length;

            // resize data for read
            if (readDataLength > (ulong)data.Length)
            {
                byte[] dataCopy = new byte[readDataLength];
                Array.Copy(data, 0, dataCopy, 0, data.Length);
                data = dataCopy;
            }
            uint outLength;
            if (_slave.Device.MasterUnit.AoeReadWrite(_slave.Address, NetId, targetPort, indexGroup, indexOffset, readDataLength, writeDataLength, data, out outLength, out errorCode, out cmdResult))
            {
                //resize to readed read data size from out parameter -> same semantic then sdo or eeprom read api
                byte[] dataCopy = new byte[outLength];
                // On success the caller's reference is replaced with a trimmed copy, so any
                // earlier reference to the write buffer is not updated.
                Array.Copy(data, 0, dataCopy, 0, outLength);
                data = dataCopy;
                return true;
            }
            return false;
        }
        #endregion
    }
}
