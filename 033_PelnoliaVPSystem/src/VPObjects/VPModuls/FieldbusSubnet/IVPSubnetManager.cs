using System.Collections.Generic;

namespace Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet
{
    /// <summary>
    /// Keeps the set of subnets and checks that subnet identifiers, bus numbers and bus names can
    /// be assigned before they are changed.
    /// </summary>
    public interface IVPSubnetManager
    {
        /// <summary>
        /// Gets the subnets.
        /// </summary>
        /// <value>
        /// The subnets.
        /// </value>
        IEnumerable<IVPSubnet> Subnets { get; }

        /// <summary>
        /// Both words of the subnet identifier arrive here as strings, while IVPSubnet stores them
        /// as int, so the caller passes unparsed input text.
        /// </summary>
        bool CanAssignSubnetIdToSubnet(string subnetIdLoWord, string subnetIdHighWord);

        /// <summary>
        /// The subnet argument is passed together with the number, so the check can take that
        /// subnet into account when comparing against the others.
        /// </summary>
        bool CanAssignFieldbusNumberToSubnet(int numberOfBussystem, IVPSubnet subnet);

        /// <summary>
        /// Same pattern as the number check: the subnet being edited is passed along with the
        /// candidate bus name.
        /// </summary>
        bool CanAssignFieldbusNameToSubnet(string nameOfBussystem, IVPSubnet subnet);

        /// <summary>
        /// Takes a subnet and may change its bus number, so its NumberOfBussystem can differ after
        /// the call.
        /// </summary>
        void CheckAndAdjustSubNetNumber(IVPSubnet subnet);

        /// <summary>
        /// Deletes the subnet.
        /// </summary>
        /// <param name="subnet">The subnet.</param>
        void DeleteSubnet(IVPSubnet subnet);

        /// <summary>
        /// Gets the sub net.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="networkPropertiesHolder">The network properties holder.</param>
        /// <returns></returns>
        T GetSubnet<T>(VPElements.IVPS7NetworkPropertiesHolder networkPropertiesHolder)
            where T : IVPSubnet;

        /// <summary>
        /// Merges the subnet from => to.
        /// </summary>
        /// <param name="fromSubnet">From subnet.</param>
        /// <param name="toSubnet">To subnet.</param>
        /// <param name="deleteFromSubnet">if set to <c>true</c> [delete from subnet].</param>
        void MergeSubnets(IVPSubnet fromSubnet, IVPSubnet toSubnet, bool deleteFromSubnet = true);
    }
}
