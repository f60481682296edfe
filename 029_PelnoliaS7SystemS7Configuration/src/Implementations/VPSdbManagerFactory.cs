/*
 * Holds the sub-managers that VPSdbManager clears and checks in registration order.
 */
using System.Collections.Generic;

using Pelnolia.VPSystem.VPManagement.Logging;

namespace Pelnolia.S7System.S7Configuration.Implementations
{

    public class VPSdbManagerFactory
    {
        public List<IVPSdbManager> Managers { get; set; }

        public VPSdbManagerFactory()
        {
            Managers = new List<IVPSdbManager>();
        }

        /// <summary>
        /// Returns false and changes nothing when the manager is already listed; otherwise adds it,
        /// logs it at debug level and returns true.
        /// </summary>
        public bool RegisterSdbManager(IVPSdbManager sdbManager)
        {
            if (Managers.Contains(sdbManager))
            {
                return false;
            }

            Managers.Add(sdbManager);

            VPLoggingFunctions.Debug(this, $"{sdbManager} wurde registriert.");

            return true;
        }

        /// <summary>
        /// Does nothing if the manager was never registered.
        /// </summary>
        public void DeregisterSdbManager(IVPSdbManager sdbManager)
        {
            Managers.Remove(sdbManager);
        }
    }
}
