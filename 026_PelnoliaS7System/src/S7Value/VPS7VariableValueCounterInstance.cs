using Pelnolia.S7System.Contracts.Enumeration;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Types;

namespace Pelnolia.S7System.S7Value
{
    /// <summary>
    /// Implements value holder for counter instance
    /// </summary>
    /// <seealso cref="VPS7VariableValueUInt16" />
    public class VPS7VariableValueCounterInstance : VPS7VariableValueUInt16
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VPS7VariableValueCounterInstance"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public VPS7VariableValueCounterInstance(IVPS7Variable owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the mnemonic.
        /// </summary>
        private string GetMnemonic
        {
            get
            {
                // Asks the token provider for the counter token and passes C as the default.
                return VPS7TokenProvider.GetToken(EVPS7Token.Counter, "C");
            }
        }

        /// <summary>
        /// Gets the value as s7 format.
        /// </summary>
        /// <value>
        /// The value as s7 format.
        /// </value>
        public override string ValueAsS7Format
        {
            get
            {                
                // A conversion error is stored on the instance instead of thrown, and the text
                // falls back to counter number 0.
                try
                {
                    // Gives the token, a space and the counter number, for example C 12.
                    return string.Format("{0} {1}", this.GetMnemonic, this.Value);
                }
                catch (Exception.VPS7ValueException s7VarException)
                {
                    this.S7ValueException = s7VarException;
                }

                return string.Format("{0} {1}", this.GetMnemonic, 0);
            }
        }

        /// <summary>
        /// Gets the value as display format.
        /// </summary>
        /// <value>
        /// The value as display format.
        /// </value>
        public override string ValueAsDisplayFormat
        {
            get
            {
                switch (this.ValueDisplayFormat)
                {
                    // Binary shows the raw number; hex uses the base class's notation; any other
                    // format uses the counter notation.
                    case EVPS7VariableValueDisplayFormat.BinaryFormat:
                        return VPS7ValueExtension.FormatValueToBinary(this, System.Convert.ToInt64(this.Value));
                    case EVPS7VariableValueDisplayFormat.HexFormat:
                        return base.ValueAsS7Format;
                    default:
                        return this.ValueAsS7Format;
                }
            }
        }
    }
}
