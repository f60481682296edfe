using Pelnolia.S7System.Contracts.Variables;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.S7Block;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.S7Variable
{
    /// <summary>
    /// a variable that is an online variable.
    /// </summary>
    public class VPS7AddressInfoOnline : VPS7AddressInfoBase
    {
        /// <summary>
        /// Die PEAK -> Peripherie; IND -> Indexed Peripherie Zugriffe;
        /// </summary>
        public EVPS7VariableOperandType OperandType { get; set; }

        /// <summary>
        /// Byte Adresse des Basis-Datums >= 0
        /// </summary>
        public ushort OperantAddress { get; set; }
        /// <summary>
        /// der zugrunde liegende basis datentyp - ohne array definition
        /// </summary>
        public S7DataTypeBaseDefinition DataTypeBase { get; set; }

        #region "ctor"
        /// <summary>
        /// initializes a new instance of the VPS7AddressInfoOnline class.
        /// </summary>
        /// <param name="addressbase"></param>
        public VPS7AddressInfoOnline(IVPS7AddressInfo addressbase) : base(addressbase.Offset, addressbase.PreFix) { }

        /// <summary>
        /// initializes a new instance of the VPS7AddressInfoOnline class.
        /// </summary>
        public VPS7AddressInfoOnline() : base(0, string.Empty) { }

        #endregion ctor

        /// <summary>
        /// to string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The operand type is narrowed to a byte and read as a block type to get the operand
            // prefix text, followed by the byte address and the base text.
            return string.Format("{0}{1} {2}", S7BlockTypes.Parse((EVPBlockTypes)(byte)OperandType), OperantAddress, base.ToString());
        }
    }
}
