using System.Collections.Generic;
using Pelnolia.VPSystem.VPManagement.OnlineManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration.Communication;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPModuls.Communication
{
    /// <summary>
    /// Enum list for IVPDownloadObject objects
    /// </summary>
    public enum EVPDownloadObjectTypes
    {
        /// <summary>
        /// IVPDownloadObject is a file which is used for download and compare with plc
        /// </summary>
        PlcProgramFiles,

        /// <summary>
        /// IVPDownloadObject is a hardware config file
        /// </summary>
        HardwareConfigFiles,

        /// <summary>
        /// IVPDownloadObject is a hmi program file
        /// </summary>
        HmiProgramFiles,

        /// <summary>
        /// IVPDownloadObject is a check file (SDB file)
        /// </summary>
        CheckFiles,

        /// <summary>
        /// IVPDownloadObject is a opc ua config file
        /// </summary>
        OpcUaConfigFiles
    }

        /// <summary>
        /// Owner of the communication settings and the files downloaded to a device.
        /// </summary>
        public interface IVPCommunicationManagerOwner
    {
        #region Properties
        /// <summary>
        /// Gets the communicationsettings.
        /// </summary>
        /// <value>
        /// The communicationsettings.
        /// </value>
        IVPDeviceCommunicationManager CommunicationSettings { get; set; }

        /// <summary>
        /// Return all downloadObjects (programandconfigfiles and additional files from the VP tree)
        /// </summary>
        IEnumerable<IVPDownloadObject> AllDownloadObjects { get; }

        /// <summary>
        /// Return all IVPDownloadObject that returns false to the IsDownloadCheck property
        /// and therefore will be deleted from the devices memory card (see plc download and
        /// memorycard panel)
        /// </summary>
        IEnumerable<IVPDownloadObject> ObjectsToDelete { get; }
        #endregion Properties

        #region Methodes
        /// <summary>
        /// Gets a list with the data, which has to be downloaded
        /// </summary>
        IEnumerable<IVPDownloadObject> GetDownloadObjects(EVPDownloadObjectTypes types);
        #endregion Methodes
    }
}
