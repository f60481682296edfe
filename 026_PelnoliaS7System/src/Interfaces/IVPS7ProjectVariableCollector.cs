using System.Collections.Generic;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// IVPS7ProjectVariableCollector
    /// </summary>
    public interface IVPS7ProjectVariableCollector
    {
        /// <summary>
        /// Gets the variables.
        /// </summary>
        /// <value>
        /// The variables.
        /// </value>
        IEnumerable<IVPS7Variable> Variables { get; }

        /// <summary>
        /// Determines if this instance is updating <see cref="System.Boolean"/>.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is updating; otherwise, <c>false</c>.
        /// </value>
        bool IsUpdating { get; }

        /// <summary>
        /// Determines if this instance is update requiered <see cref="System.Boolean"/>.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is update requiered; otherwise, <c>false</c>.
        /// </value>
        bool IsUpdateRequiered { get; set; }

        /// <summary>
        /// Cleanups this instance.
        /// </summary>
        void Dispose();
    }
}
