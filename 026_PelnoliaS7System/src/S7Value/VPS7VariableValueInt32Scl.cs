using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Value;
using Pelnolia.S7System.S7Value.Base;
using Pelnolia.S7System.S7Value.Interface;
using Pelnolia.S7System.Extension;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.S7System.S7Code;

namespace Pelnolia.S7System.S7Value
{
    /// <summary>
    /// VPS7VariableValueInt32Scl.
    /// </summary>
    public class VPS7VariableValueInt32Scl : VPS7VariableValueInt32
    {

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="VPS7VariableValueInt32Scl"/> Klasse.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public VPS7VariableValueInt32Scl(IVPS7Variable owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the value as s7 format.
        /// </summary>
        public override string ValueAsS7Format => string.Format("{0:d}", Value);
    }
}
