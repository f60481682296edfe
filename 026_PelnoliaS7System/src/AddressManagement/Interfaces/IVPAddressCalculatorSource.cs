/*
 * Describes a variable as input to size calculation: its parent and root parent, base value index,
 * pointer flag, sub items and vector collection, plus methods that enumerate it into items and
 * validate its address offset.
 */
using System.Collections.Generic;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Variable;
using Pelnolia.VPSystem.VPManagement;

namespace Pelnolia.S7System.AddressManagement.Interfaces
{
    public interface IVPAddressCalculatorSource
    {
        IVPS7VariableEnumeratorSource Parent { get; }

        IVPS7VariableEnumeratorSource RootParent { get; }

        int BaseValueIndex { get; }

        bool DataTypeAsPointer { get; }

        bool HasSubItems { get; }

        IEnumerable<IVPS7VariableEnumeratorSource> SubItems { get; }

        VPSynchronizedObservableCollection<VPS7VariableEnumerationItem<IVPS7VariableEnumeratorSource>> VariableVectors { get; }

        IEnumerable<IVPS7VariableEnumeratorItem> EnumerateVariable();

        void ValidateAddressOffset();
    }
}
