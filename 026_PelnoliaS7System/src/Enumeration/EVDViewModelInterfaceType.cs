/*
 * Identifies view model interfaces: one per program block kind from OB to SDB, then symbolic,
 * hardware, status and HMI interfaces, numbered contiguously 0 to 14, with UserDefined far outside
 * that range at 0xFFFF.
 */
namespace Pelnolia.S7System.Enumeration
{
    public enum EVDViewModelInterfaceType
    {
        ProgrammInterfaceOB = 0,
        ProgrammInterfaceDB = 1,
        ProgrammInterfaceDI = 2,
        ProgrammInterfaceUDT = 3,
        ProgrammInterfaceFB = 4,
        ProgrammInterfaceFC = 5,
        ProgrammInterfaceSFC = 6,
        ProgrammInterfaceSFB = 7,
        ProgrammInterfaceSDB = 8,
        ProjectSymbolicInterface = 9,
        HardwareSymbolicInterface = 10,
        AllVariablesSymbolicInterface = 11,
        HardwareVariablesInterface = 12,
        StatusVariableInterface = 13,
        HmiVariableInterface = 14,
        UserDefined = 0xFFFF
    }
}
