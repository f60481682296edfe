namespace Pelnolia.Fieldbus.Base.Subnet
{
    /// <summary>
    /// Holds the single manager instance that subnets use to check and adjust their own number,
    /// name and ID.
    /// </summary>
    public static class VPSubnetToolbox
    {
        /// <summary>
        /// Initializes the <see cref="VPSubnetToolbox"/> class.
        /// </summary>
        static VPSubnetToolbox()
        {
            var manager = new VPFieldbusSubnetManager();
            // Registers the project-closed handler that empties the subnet list.
            manager.Init();
            SubnetFactoryManagerInstance = manager;
        }

        /// <summary>
        /// Gets the ethernet subnet factory (singelton).
        /// </summary>
        /// <value>The subnet factory manager instance.</value>
        public static IVPFieldbusSubnetManager SubnetFactoryManagerInstance { get; }
    }
}
