namespace Pelnolia.S7System.Enumeration
{
    public enum EVDVariableTableType
    {
        System = 0,
        UserDefined = 1,
        /// <summary>
        /// 0xFFFF marks the undefined value, apart from the real values that start at 0.
        /// </summary>
        Undefined = 0xFFFF,
        // The default table of a hardware component is a system table.
        Default = System
    }
}
