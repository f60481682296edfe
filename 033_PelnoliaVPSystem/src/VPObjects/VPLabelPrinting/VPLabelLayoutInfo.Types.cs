/*
 * Defines the label-printing layout types with explicit values from Unknown = 0 to Slio = 3, plus
 * two contracts. Printable objects expose layout info and element variables. LED elements expose
 * an index, hardware-address data and old-style index data.
 */
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;

namespace Pelnolia.VPSystem.VPObjects.VPLabelPrinting
{
    public enum EVPLayoutType
    {
        Unknown = 0,
        V200 = 1,
        S300 = 2,
        Slio = 3,
    }

    public interface IVPLabelPrintable
    {
        VPLabelLayoutInfo LabelLayoutInfo { get; }

        IElemVariables ElemVariables { get; }
    }

    public interface IVPLedElement
    {
        int Index { get; }
        bool HasHwAddress { get; }
        bool IsFreeUsable { get; }
        string HwAddress { get; }
        string VarType { get; }
        string OperandType { get; }
        int OldStyleIndex { get; }
        bool HasOldStyleIndex { get; }
    }
}
