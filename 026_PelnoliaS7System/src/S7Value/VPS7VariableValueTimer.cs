using JetBrains.Annotations;
using Pelnolia.S7System.Interfaces;

namespace Pelnolia.S7System.S7Value
{
	/// <summary>
	/// Defines a class VPS7VariableTimer for temporizer type variable values.
	/// </summary>
	/// <remarks>
	/// Data in BCD has a range of 3 digits for counters and a range of 7 digits for times.
	/// Data is entered and displayed in decimal form. The combination of number format and identifier
	/// is displayed as an error in the symbol table.  Status display format for times: S5T
	/// </remarks>
	public class VPS7VariableValueTimer : VPS7VariableValueUInt16
	{
		/// <summary>
		/// A timer is kept as a plain 16-bit word and shown in decimal.
		/// </summary>
		public VPS7VariableValueTimer([NotNull]IVPS7Variable owner) : base(owner)
		{
		}

		#region Properties

		/// <summary>
		/// Gets the value as string format.
		/// </summary>
		public override string ValueAsString
		{
			get
			{
				return string.Format("{0:d}", Value);
			}
		}

		/// <summary>
		/// Gets the value as S7 format.
		/// </summary>
		public override string ValueAsS7Format
		{
			get
			{
				// The S7 form is the decimal value after a "T " prefix.
				return string.Format("T {0:d}", Value);
			}
		}

		/// <summary>
		/// Gets the value as default call.
		/// </summary>
		public override string ValueAsDefaultCall
		{
			get
			{
				// The default call is always the fixed memory word MW0, whatever the current value
				// is.
				return "MW0";
			}
		}
		#endregion // Properties
	}
}
