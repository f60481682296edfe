using EcCore;
using EcEniEngine;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.ModuleParameter.DataImport
{
    /// <summary>
    /// Interface for the core framework so that it is not necessary to hold an reference directly to settings
    /// </summary>
    public interface IVPEthercatDeviceParameterInfo
    {
        /// <summary>
        /// Gets the bit offset of the parameter.
        /// </summary>
        /// <value>
        /// The bit offset.
        /// </value>
        uint BitOffset { get; }

        /// <summary>
        /// Gets the byte offset of the parameter.
        /// </summary>
        /// <value>
        /// The byte offset.
        /// </value>
        uint ByteOffset { get; }

        /// <summary>
        /// Gets the size of the bit.
        /// </summary>
        /// <value>
        /// The size of the bit.
        /// </value>
        uint BitSize { get; }

        /// <summary>
        /// Gets the size of the byte.
        /// </summary>
        /// <value>
        /// The size of the byte.
        /// </value>
        uint ByteSize { get; }

        /// <summary>
        /// Gets the sub index.
        /// </summary>
        /// <value>
        /// The sub index.
        /// </value>
        uint? SubIndex { get; }

        /// <summary>
        /// Gets the default value.
        /// </summary>
        /// <value>
        /// The default value.
        /// </value>
        byte[] DefaultValue { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; }

        /// <summary>
        /// Gets the access rights.
        /// </summary>
        /// <value>
        /// The access rights.
        /// </value>
        EcInfoOdAccess AccessRights { get; }
    }
}
