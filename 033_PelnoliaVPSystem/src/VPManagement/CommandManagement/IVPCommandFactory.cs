namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    using Pelnolia.VPSystem.VPObjects;

    /// <summary>
    /// Builds the command set for one business object.
    /// </summary>
    public interface IVPCommandFactory
    {
 
        /// <summary>
        /// Generates the appropirate commands for <see cref="IVPItem"/>
        /// </summary>
        /// <param name="item">The business object.</param>
        /// <returns></returns>
        VPCommands GenerateCommands(IVPItem item);
    }
}
