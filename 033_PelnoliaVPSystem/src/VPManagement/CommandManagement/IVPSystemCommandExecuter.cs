namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    /// <summary>
    /// A special <see cref="IVPCommandExecuter" />, which has access to the command manger an contheir group.
    /// </summary>
    public interface IVPSystemCommandExecuter : IVPCommandExecuter
    {

        #region Public properties

        /// <summary>
        /// Gets or sets the command manager.
        /// </summary>
        /// <value>
        /// The command manager.
        /// </value>
        IVPCommandManager CommandManager { get; set; }

        /// <summary>
        /// Gets the command group.
        /// </summary>
        /// <value>
        /// The command group.
        /// </value>
        IVPCommandGroup CommandGroup { get; }

        #endregion
    }
}
