namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    /// <summary>
    /// Reason of a verification result.
    /// </summary>
    public enum EVPProjectTreeMultiSelectionVerification
    {
        /// <summary>
        /// No neutral member: the default value 0 is SameType, not unknown.
        /// </summary>
        SameType,
        DifferentType,
        NotSupportedType,
        AlreadySelected,
        FirstElement,
        DifferentCpuDevices,

        // Names under which the project tree uses the results above.
        Ok = SameType,
        Startup = FirstElement,
        AlreadyAdded = AlreadySelected,
        IllegalCombination = DifferentType,
        Error = NotSupportedType,
        DifferentS7Project = DifferentCpuDevices
    }
}
