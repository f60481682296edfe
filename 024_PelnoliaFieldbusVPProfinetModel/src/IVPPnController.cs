using System.Collections.Generic;
using Pelnolia.Fieldbus.Base.Contracts.Controller;
using Pelnolia.Fieldbus.Base.Contracts.Subnet;
using Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet;

namespace Pelnolia.Fieldbus.VPProfinet.Model
{
	/// <summary>
	/// Profinet controller data, which combines the fieldbus controller with the Ethernet IP
	/// controller interface.
	/// </summary>
	public interface IVPPnController : IVPFieldbusController, IVPEthernetIpControllerInterface
	{
		#region Properties

		ushort NetworkId { get; set; }

        ushort IoCycle { get; set; }

		/// <summary>
		///  Is DeviceList for old Versions. Now the ProfinetSubnet is the owner of the slaves.
		///  Migration and Import can use this property to open older projects
		/// </summary>
        List<IVPPnDevice> Devices { get; set; }

        bool SupportedMultiFramePhases { get; set; }

        /// <summary> Is OB 61synchron mode active (only with OB90 code or in advancedmode) </summary>
        bool IsOb61SynchronModeActive { get; set; }

        /// <summary> Simple IRT configuration </summary>
        IVPProfinetSimpleIrtConfiguration SimpleIrtConfiguration { get; set; }

        #endregion

        #region Functions

        /// <summary>
        /// Turns on the simple IRT configuration held in SimpleIrtConfiguration.
        /// </summary>
        void ActivateSimpleIrt();

        #endregion
    }
}
