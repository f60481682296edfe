namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Object that holds an S7 project and can reset it.
    /// </summary>
    public interface IVPS7ProjectOwner
    {
        /// <summary>
        /// The project owned by this object.
        /// </summary>
        IVPS7Project ProjectOwner { get; }

        /// <summary>
        /// Resets the state of the s7 project.
        /// </summary>
        void ResetS7Project();
    }
}
