/*
 * Codes for SCL compile results and exceptions; every listed code lies between the _StartIndex and
 * _EndIndex markers, which bound the range.
 */
namespace Pelnolia.S7System.CompilerManagement.Errors
{
    public enum EVPS7CompilerExceptionSystemCode
    {
        _StartIndex = 0x400003E8,

        SclCompletedWithError = 0x4000251C,
        SclCompletedWithWarning = 0x4000251D,
        SclWriteSymbolsException = 0x40002710,
        SclWriteInterfaceException = 0x40002711,
        SclTranslateException = 0x40002712,
        SclReadIndexException = 0x40002724,
        SclReadVariableException = 0x40002725,
        SclReadStlException = 0x40002726,

        _EndIndex = 0x40003A98,
    }
}
