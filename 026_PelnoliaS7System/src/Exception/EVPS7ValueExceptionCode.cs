/*
 * Uint value exception codes counting up from 10001, between the _MINVALUE 10000 and _MAXVALUE
 * 20000 markers.
 */
namespace Pelnolia.S7System.Exception
{
    public enum EVPS7ValueExceptionCode : uint
    {
        _MINVALUE = 10000,
        InvalidTypeConversion,
        SourceTypeNotEquals,
        InvalidCast,
        InvalidFormat,
        Overflow,
        InvalidArgument,
        InvalidAoTValue,
        _MAXVALUE = 20000
    }
}
