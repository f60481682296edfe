/*
 * Describes one S7 value display format as an item for an autocomplete box. The constructor stores
 * the format, marks the item selectable and fills Name and Description from the language manager,
 * with one lookup pair per format in a switch. Both filter masks return Name, so filtering matches
 * on the localized name only and never on the description. IsSelectable and IsRemoved are plain
 * flags for the box to set, and Dispose only records that it ran.
 */
using System;

using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Languages;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.S7System.Types
{
    /// <summary>
    /// Format is fixed at construction and Name and Description have private setters, so only the
    /// two filter flags can change after the constructor returns.
    /// </summary>
    public class VPDisplayFormatDefinition : IVPAutoCompleteBoxFilterableItem, IDisposable
    {
        /// <summary>
        /// Flipped by the first Dispose(bool) call; later calls find it set and skip the body, so
        /// disposing twice does nothing more.
        /// </summary>
        private bool _disposedValue; // To detect redundant calls

        /// <summary>
        ///   value display format value of the S7 value displaing format definition
        /// </summary>
        /// <value>
        ///   The format.
        /// </value>
        public EVPS7VariableValueDisplayFormat Format { get; }

        /// <summary>
        ///   format name of the S7 value displaing format definition
        /// </summary>
        /// <value>
        ///   The name.
        /// </value>
        public string Name { get; private set; }

        /// <summary>
        ///   format description of the S7 value displaing format definition.
        /// </summary>
        public string Description { get; private set; }

        #region constructors

        /// <summary>
        ///   Initializes a new instance of the <see cref="VPDisplayFormatDefinition" /> class.
        /// </summary>
        /// <param name="format">S7 value display format</param>
        public VPDisplayFormatDefinition(EVPS7VariableValueDisplayFormat format)
        {
            // Format is assigned first because SubstituateText switches on it; calling the lookup
            // earlier would see the enum's default value.
            Format       = format;
            // Every new definition starts selectable, while IsRemoved keeps its default of false.
            IsSelectable = true;

            // Name and Description are read once here and nothing in this class refreshes them, so
            // they keep whatever text GetText returned at construction.
            SubstituateText();
        }

        #endregion constructors

        #region private methods

        /// <summary>
        /// Each case makes two GetText calls on the language manager singleton, each passing a
        /// numeric key and a default text: one for Name, one for Description. The name keys run
        /// 20002000 to 20002012 and the description keys 20002013 to 20002025, each description key
        /// sitting 13 above its name key.
        /// </summary>
        private void SubstituateText()
        {
            // There is no default branch, so a format value not listed below leaves Name and
            // Description null, which also makes FilterMask and FilterMaskAlternate null.
            switch (Format)
            {
                case EVPS7VariableValueDisplayFormat.BoolFormat:
                    Name        = VPS7SystemLanguageManager.Instance.GetText(20002000, "@Boolean");
                    Description = VPS7SystemLanguageManager.Instance.GetText(20002013, "@Darstellung des Wertes in boolischen Format [True/False]");
                    break;

                case EVPS7VariableValueDisplayFormat.BinaryFormat:
                    Name        = VPS7SystemLanguageManager.Instance.GetText(20002001, "@Binär");
                    Description = VPS7SystemLanguageManager.Instance.GetText(20002014, "@Darstellung des Wertes in binären Format [2#0000_0000]");
                    break;

                case EVPS7VariableValueDisplayFormat.DecimalFormat:
                    Name        = VPS7SystemLanguageManager.Instance.GetText(20002002, "@Dezimal");
                    Description = VPS7SystemLanguageManager.Instance.GetText(20002015, "@Darstellung des Wertes in dezimalen Format [1..; -1..]");
                    break;

                case EVPS7VariableValueDisplayFormat.HexFormat:
                    Name        = VPS7SystemLanguageManager.Instance.GetText(20002003, "@Hexadezimal");
                    Description = VPS7SystemLanguageManager.Instance.GetText(20002016, "@Darstellung des Wertes in hexadezimalen Format [B#16#; W#16#; DW#16#]");
                    break;

                case EVPS7VariableValueDisplayFormat.CharFormat:
                    Name        = VPS7SystemLanguageManager.Instance.GetText(20002004, "@Zeichen");
                    Description = VPS7SystemLanguageManager.Instance.GetText(20002017, "@Darstellung des Wertes als Zeichen ['x']");
                    break;

                case EVPS7VariableValueDisplayFormat.RealFormat:
                    Name        = VPS7SystemLanguageManager.Instance.GetText(20002005, "@Gleitpunkt");
                    Description = VPS7SystemLanguageManager.Instance.GetText(20002018, "@Darstellung des Wertes als Gleitpunktzahl [0.0; 0.0 E1]");
                    break;

                case EVPS7VariableValueDisplayFormat.S5TimeFormat:
                    Name        = VPS7SystemLanguageManager.Instance.GetText(20002006, "@Simatic Zeit");
                    Description = VPS7SystemLanguageManager.Instance.GetText(20002019, "@Darstellung des Wertes in Simatic Zeit Format [S5T#0ms]");
                    break;

                case EVPS7VariableValueDisplayFormat.TimerFormat:
                    // TimerFormat uses the same keys and default texts as S5TimeFormat, so the two
                    // formats show the same name and description and cannot be told apart by
                    // filter text.
                    Name        = VPS7SystemLanguageManager.Instance.GetText(20002006, "@Simatic Zeit");
                    Description = VPS7SystemLanguageManager.Instance.GetText(20002019, "@Darstellung des Wertes in Simatic Zeit Format [S5T#0ms]");
                    break;

                case EVPS7VariableValueDisplayFormat.DateFormat:
                    Name        = VPS7SystemLanguageManager.Instance.GetText(20002007, "@Datum");
                    Description = VPS7SystemLanguageManager.Instance.GetText(20002020, "@Darstellung des Wertes als Datum [D#1990-01-01]");
                    break;

                case EVPS7VariableValueDisplayFormat.TimeFormat:
                    Name        = VPS7SystemLanguageManager.Instance.GetText(20002008, "@Zeit");
                    Description = VPS7SystemLanguageManager.Instance.GetText(20002021, "@Darstellung des Wertes als IEC-Zeit [T#0ms]");
                    break;

                case EVPS7VariableValueDisplayFormat.DateTimeFormat:
                    Name        = VPS7SystemLanguageManager.Instance.GetText(20002009, "@Datum+Zeit");
                    Description = VPS7SystemLanguageManager.Instance.GetText(20002022, "@Darstellung des Wertes als Datum [DT#1990-01-01-00:00:00.000]");
                    break;

                case EVPS7VariableValueDisplayFormat.TimeOfDayFormat:
                    Name        = VPS7SystemLanguageManager.Instance.GetText(20002010, "@Tageszeit");
                    Description = VPS7SystemLanguageManager.Instance.GetText(20002023, "@Darstellung des Wertes als Tageszeit [TOD#00:00:00.000]");
                    break;

                case EVPS7VariableValueDisplayFormat.PointerFormat:
                    Name        = VPS7SystemLanguageManager.Instance.GetText(20002011, "@Zeiger");
                    Description = VPS7SystemLanguageManager.Instance.GetText(20002024, "@Darstellung des Wertes im Zeigerformat [True/False]");
                    break;

                case EVPS7VariableValueDisplayFormat.CounterFormat:
                    Name        = VPS7SystemLanguageManager.Instance.GetText(20002012, "@Zähler");
                    Description = VPS7SystemLanguageManager.Instance.GetText(20002025, "@Darstellung des Wertes im Zählerformat [C#0]");
                    break;

                case EVPS7VariableValueDisplayFormat.StringFormat:
                    // StringFormat breaks the key pattern above: its keys 20002026 and 20002027
                    // follow the last description key, so the offset of 13 between name and
                    // description keys does not hold here.
                    Name        = VPS7SystemLanguageManager.Instance.GetText(20002026, "@Text");
                    Description = VPS7SystemLanguageManager.Instance.GetText(20002027, "@Darstellung des Wertes als Text");
                    break;
            }
        }

        #endregion private methods

        #region implementing IVPAutoCompleteBoxFilterableItem

        /// <summary>
        ///   Gets the filter mask of the item.
        /// </summary>
        /// <value>
        ///   The filter mask.
        /// </value>
        public string FilterMask => Name;

        /// <summary>
        ///   Gets the alternate filter mask of the item.
        /// </summary>
        /// <value>
        ///   The filter mask.
        /// </value>
        public string FilterMaskAlternate => Name;

        /// <summary>
        ///   Gets or sets the flag if the filtered item is selectable.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the filtered item is selectable; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelectable { get; set; }

        /// <summary>
        ///   Gets or sets the flag if the filtered item was removed by the user by pressing the delete button.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the filtered item was removed; otherwise, <c>false</c>.
        /// </value>
        public bool IsRemoved { get; set; }
        #endregion implementing IVPAutoCompleteBoxFilterableItem

        /// <summary>
        /// Only sets the flag on the first call; the disposing argument is not used, since this
        /// class holds nothing but strings, an enum and flags.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                _disposedValue = true;
            }
        }

        /// <summary>
        /// Forwards to Dispose(true) without GC.SuppressFinalize; no finalizer is declared, so
        /// Dispose(false) runs only if a subclass calls it.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
    }
}
