using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.S7System.S7Configuration.Language;
using Pelnolia.S7System.S7Configuration.Data;

namespace Pelnolia.S7System.S7Configuration.Implementations
{
	#region VPS7ParameterValidValuesCollection
	/// <summary>
	/// L'enumeratore utilizzato nell'html
	/// </summary>
	public class VPS7ParameterValidValuesCollection : Collection<VPS7ParameterValidValues>, IVPS7ParameterValidValuesCollection
	{
		/// <summary>
		/// La lista dei valori
		/// </summary>
		public ICollection<IVPS7ParameterValidValues> ValidValuesCollection
		{
			get
			{
				// A new list is built on every read, so adding to the returned collection never
				// changes this one.
				return Items.Cast<IVPS7ParameterValidValues>().ToList<IVPS7ParameterValidValues>();
			}
		}
	}
	#endregion
	#region VPS7ParameterValidValues
	/// <summary>
	/// L'enumeratore utilizzato nell'html
	/// </summary>
	public class VPS7ParameterValidValues : Collection<VPS7ParameterValidValue>, IVPS7ParameterValidValues
	{
		/// <summary>
		/// L'id del parametro
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// La lista dei valori
		/// </summary>
		public ICollection<IVPS7ParameterValidValue> ValidValuesCollection
		{
			get
			{
				return Items.Cast<IVPS7ParameterValidValue>().ToList<IVPS7ParameterValidValue>();
			}
		}
	}
	#endregion
	#region VPS7ParameterValidValue
	/// <summary>
	/// La singola riga di un enumeratore utilizzato nell'html
	/// </summary>
	public class VPS7ParameterValidValue : IVPS7ParameterValidValue
	{
		/// <summary>
		/// Il valore effettivo, se presente, come stringa
		/// </summary>
		public string ValueAsString { get; set; }

		/// <summary>
		/// Il valore effettivo, se presente, come intero
		/// </summary>
		public int ValueAsInt
		{
			get
			{
				bool r;

				// "True"/"False" in any case become 1/0, so a boolean parameter can share an
				// int-based control with numeric ones.
				if (bool.TryParse(ValueAsString, out r))
				{
					if (r)
						return 1;
					else
						return 0;
				}
				else
				{
					// Any text that is neither a boolean nor an int32 throws FormatException or
					// OverflowException here; a null ValueAsString gives 0.
					return Convert.ToInt32(ValueAsString);
				}
			}
		}

		/// <summary>
		/// Il valore visualizzato, in base alla lingua supportata
		/// </summary>
		public string ValueCaption
		{
			get
			{
				// Any negative LangKey, not just the default -1, means no translation: fixed text
				// first, then the raw value.
				if (this.LangKey < 0)
				{
					if (!string.IsNullOrEmpty(this.FixString))
						return this.FixString;
					else
						return this.ValueAsString;
				}
				else
				{
					// Every key of zero or more is looked up in the translation table, so a set
					// key always wins over FixString.
					VPLanguageTextItem key = VPS7SystemConfigurationLanguageManager.Instance[this.LangKey];

					return key.Text;
				}
			}
		}

        /// <summary>
        /// Il valore visualizzato seguito, se presente, dal testo informativo
        /// </summary>
        public string ValueCaptionWithInfo
        {
            get
            {
                // Only -1 exactly turns off the info text; other negative values are still looked
                // up.
                if (InfoLangKey != -1)
                    return ValueCaption + " - " + VPS7SystemConfigurationLanguageManager.Instance[InfoLangKey].Text;
                return ValueCaption;
            }
        }

		/// <summary>
		/// La stringa di stato
		/// </summary>
		public override string ToString()
		{
			// Lists and drop-downs that call ToString show the translated caption, not the raw
			// value.
			return ValueCaption;
		}

		/// <summary>
		/// La stringa se non presente nel language
		/// </summary>
		public string FixString { get; set; } = string.Empty;

		/// <summary>
		/// Id nel languageok
		/// </summary>
		public int LangKey { get; set; } = -1;

        /// <summary>
        ///Id nel languageok extra per visulaizzazione info
        /// </summary>
        public int InfoLangKey { get; set; } = -1;

        #endregion
    }
}
