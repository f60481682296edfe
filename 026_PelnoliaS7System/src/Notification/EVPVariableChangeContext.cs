namespace Pelnolia.S7System.Notification
{
    /// <summary>
    ///     Enumeration for the different variable change context, e.g. change context is a DataType or Name...
    /// </summary>
    public enum EVPVariableChangeContext
    {
        /// <summary>
        ///     Undefined change context.
        /// </summary>
        UnKnown = -1,

        /// <summary>
        ///     Change context is a name change.
        /// </summary>
        Name,

        /// <summary>
        ///     Change context is a datatype change.
        /// </summary>
        DataType,

        /// <summary>
        ///     Change context is a datatypetag change.
        /// </summary>
        DataTypeTag,

        /// <summary>
        ///     Change context is a comment change.
        /// </summary>
        Comment,

        /// <summary>
        ///     Change context is an address change.
        /// </summary>
        Address,

        /// <summary>
        ///     Change context is a value change.
        /// </summary>
        Value,

        /// <summary>
        ///     Change context is an actual value change.
        /// </summary>
        ActualValue,

        /// <summary>
        ///     Change context is a variable type change.
        /// </summary>
        VarType,

        /// <summary>
        ///     Change context is a sequence change.
        /// </summary>
        Sequence,

        /// <summary>
        ///     Change context is a size change.
        /// </summary>
        TotalSizeInByte,

        /// <summary>
        ///     Change context is an instance number change.
        /// </summary>
        InstanceNumber,

        /// <summary>
        ///     Change context is a sub data-type change.
        /// </summary>
        SubDataType,

        /// <summary>
        ///     Change context is a capacity change.
        /// </summary>
        Capacity,

        /// <summary>
        ///     Change context is a lower bound change.
        /// </summary>
        LBound,

        /// <summary>
        ///     Change context is an upper bound change.
        /// </summary>
        UBound,

        /// <summary>
        ///     Change context is going online.
        /// </summary>
        GoOnline,

        /// <summary>
        ///     Change context is going offline.
        /// </summary>
        GoOffline,

        /// <summary>
        ///     Change context is a plotter mode change.
        /// </summary>
        Plotter,

        /// <summary>
        ///     Change context is an interval change.
        /// </summary>
        Interval,

        /// <summary>
        ///     Change context is a rank change.
        /// </summary>
        Rank,

        /// <summary>
        ///     Change context is an error change.
        /// </summary>
        Error,

        /// <summary>
        ///     Change context to synchronize alarm.
        /// </summary>
        SyncAlarm,

        /// <summary>
        ///     Change context to scope.
        /// </summary>
        Scope,

        /// <summary>
        ///     Change context display format.
        /// </summary>
        DisplayFormat,

        /// <summary>
        ///     Change context to read access.
        /// </summary>
        ReadFlag,

        /// <summary>
        ///     Change context to write access
        /// </summary>
        WriteFlag,

        /// <summary>
        /// Change context to availability. Gets thrown when a <see cref="EVPCpuOperatingState"/> changes, when 
        /// <see cref="VPVariableTableInterfaceOwner.CpuOperatingState"/> is called. This is the case for every variable
        /// online update, so one should not perform any heavy computations with this event.
        /// </summary>
        Availability,

        /// <summary>
        /// Change context to HMI variable reference target symbol resolution and source.
        /// </summary>
        ReferencedVariable,

        /// <summary>
        /// Change context to target <see cref="Interfaces.IVPS7VariableOwner"/> ID.
        /// </summary>
        TargetTableId,

        /// <summary>
        /// Change context to OpcUa NodeId.
        /// </summary>
        OpcUaNodeId,

        /// <summary>
        /// Change context to HMI symbol type.
        /// </summary>
        HmiTagType,

        /// <summary>
        /// Change context to HMI symbol S7 variable reference ID.
        /// </summary>
        HmiS7VariableReference,

        Unknown = UnKnown,
    }
}
