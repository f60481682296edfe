using Pelnolia.S7System.Enumeration;

namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Interface definition for a IVPProjectVariableName owner.
    /// </summary>
    public interface IVPProjectVariableNameOwner
    {
        /// <summary>
        /// The owner, the name and error reporting for a project variable.
        /// </summary>
        IVPS7VariableOwner Owner { get; }

        string Name { get; }

        /// <summary>
        /// When clearErrors is true, existing errors are cleared first.
        /// </summary>
        void SetError(EVPVariableErrorType type, bool clearErrors, int error);
    }
}
