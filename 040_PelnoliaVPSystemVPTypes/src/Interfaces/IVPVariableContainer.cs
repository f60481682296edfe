namespace Pelnolia.VPSystem.VPTypes.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// Variables are exposed only as IEnumerable; no add or remove here.
    /// </summary>
    public interface IVPVariableContainer
    {
        /// <summary>
        /// Gets an enumeration with all variables contained within this variable container.
        /// </summary>
        /// <value>
        /// All variables.
        /// </value>
        IEnumerable<IVPVariable> AllVariables { get; }
    }
}
