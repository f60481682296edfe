/*
 * Holds catalogs of display formats, where each entry pairs a category, a readable description, a
 * format string and a format-type value. Four single entries are created lazily and carry
 * regular-expression masks for S7-style input. Static arrays hold the color, date/time, double,
 * GUID, Int32, Int64 and time-span entries. Each array is exposed through a ListCollectionView
 * that is built on first read, grouped by category and sorted by category and then by format,
 * ready for a list control to bind to. GetFormatByType searches such a view for an entry of a
 * given type and returns its format string.
 */
namespace Pelnolia.Controls.Implementations {
    using System.Linq;
    using System.Windows.Data;
    using Pelnolia.VPSystem.VPTypes;

    /// <summary>
    /// Each instance is immutable once constructed, since all four properties are get-only and set
    /// only by the constructor.
    /// </summary>
    public class VPValuePredefinedFormats {
        public VPValuePredefinedFormats(string category, string description, string format, EVPValuePredefinedFormatType type) {
            Category = category;
            Description = description;
            Format = format;
            FormatType = type;
        }

        /// <summary>
        /// FormatType is the key GetFormatByType matches on, while Category drives both the
        /// grouping and the first sort level in every view.
        /// </summary>
        public EVPValuePredefinedFormatType FormatType { get; }
        public string Category { get; }
        public string Description { get; }
        public string Format { get; }

        /// <summary>
        /// Built on the first read of the property below and cached in this field; later reads
        /// return the same instance.
        /// </summary>
        private static VPValuePredefinedFormats _predefineRealMask;
        /// <summary>
        /// The mask allows an optional minus, optional integer digits, an optional period or comma,
        /// at least one digit and an optional exponent with a lowercase e and a sign. For example,
        /// -12,5 and 3e+10 both fit, and a separator must be followed by at least one digit. The
        /// pattern has no anchors, so whether it must match the whole text is up to the code that
        /// applies it.
        /// </summary>
        public static VPValuePredefinedFormats PredefineRealMask =>
            _predefineRealMask ??
            (_predefineRealMask =
                new VPValuePredefinedFormats("Custom", "S7 Real", @"(\-)?(([0-9])*)(\.|\,)?(([0-9])+)((e[+-]([0-9]+))?)",
                    EVPValuePredefinedFormatType.RealFormat));

        private static VPValuePredefinedFormats _predefineBitMask;
        /// <summary>
        /// A number, a period, and exactly one digit from 0 to 7; for example, 12.3 fits, while in
        /// 12.8 the part after the period is not a valid bit digit.
        /// </summary>
        public static VPValuePredefinedFormats PredefineBitMask => 
            _predefineBitMask ??
            (_predefineBitMask =
                new VPValuePredefinedFormats("Custom", "S7 Bit", @"(([0-9])+)\.(([0-7]){1,1})",
                    EVPValuePredefinedFormatType.S7BitFormat));

        private static VPValuePredefinedFormats _predefineFixpointNumericMask;
        /// <summary>
        /// Digits only, at least one. This entry carries the same type value, S7BitFormat, as the
        /// two bit masks.
        /// </summary>
        public static VPValuePredefinedFormats PredefineFixpointNumericMask =>
            _predefineFixpointNumericMask ??
            (_predefineFixpointNumericMask =
                new VPValuePredefinedFormats("Custom", "Fixpoint Numeric", @"(([0-9])+)",
                    EVPValuePredefinedFormatType.S7BitFormat));

        private static VPValuePredefinedFormats _predefineBitOptionalMask;
        /// <summary>
        /// Like PredefineBitMask, but the period and bit digit are optional together, so both 12
        /// and 12.3 fit.
        /// </summary>
        public static VPValuePredefinedFormats PredefineBitOptionalMask => 
            _predefineBitOptionalMask ??
            (_predefineBitOptionalMask =
                new VPValuePredefinedFormats("Custom", "S7 Bit Optional", @"(([0-9])+)(\.(([0-7]){1,1}))?",
                    EVPValuePredefinedFormatType.S7BitFormat));

        /// <summary>
        /// All six entries are in the Custom category, so the color view shows a single group
        /// ordered by format string.
        /// </summary>
        private static readonly VPValuePredefinedFormats[] ColorFormats = new[] {
            new VPValuePredefinedFormats("Custom", "RGB", "r, g, b", EVPValuePredefinedFormatType.ColorRgb),
            new VPValuePredefinedFormats("Custom", "RGB (Hexadecimal)", "#rxgxbx", 
                EVPValuePredefinedFormatType.ColorRgbHex),
            new VPValuePredefinedFormats("Custom", "RGB with labels", "'R='r, 'G='g, 'B='b",
                EVPValuePredefinedFormatType.ColorRgbWithLabel),
            new VPValuePredefinedFormats("Custom", "ARGB", "a, r, g, b", EVPValuePredefinedFormatType.ColorARgb),
            new VPValuePredefinedFormats("Custom", "ARGB (Hexadecimal)", "#axrxgxbx",
                EVPValuePredefinedFormatType.ColorARgbHex),
            new VPValuePredefinedFormats("Custom", "Color (Free Text)", "c", EVPValuePredefinedFormatType.ColorColor)
        };

        private static ListCollectionView _colorCollectionView;
        /// <summary>
        /// Built once on first read over the static array, so every binding shares this one view
        /// along with its grouping, sorting and current item. The descending Category sort puts
        /// Standard before Custom, and entries within a group are ordered by format string
        /// ascending. For example, "a, r, g, b" comes before "c", which comes before "r, g, b".
        /// </summary>
        public static ListCollectionView PredefinedColorFormats {
            get {
                if (_colorCollectionView != null) return _colorCollectionView;

                _colorCollectionView = new ListCollectionView(ColorFormats);
                _colorCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
                _colorCollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Category",
                    System.ComponentModel.ListSortDirection.Descending));
                _colorCollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Format",
                    System.ComponentModel.ListSortDirection.Ascending));
                return _colorCollectionView;
            }
        }

        /// <summary>
        /// Standard entries use single-letter .NET date/time format specifiers, and the two Custom
        /// entries use custom patterns such as yyyy-MM-dd.
        /// </summary>
        private static readonly VPValuePredefinedFormats[] DateTimeFormats = new[] {
            new VPValuePredefinedFormats("Standard", "Short date pattern", "d", EVPValuePredefinedFormatType.DateTimeShortDate),
            new VPValuePredefinedFormats("Standard", "Long date pattern", "D", EVPValuePredefinedFormatType.DateTimeLongDate),
            new VPValuePredefinedFormats("Standard", "Full date/time pattern (short time)", "f", 
                EVPValuePredefinedFormatType.DateTimeFullDateShortTime),
            new VPValuePredefinedFormats("Standard", "Full date/time pattern (long time)", "F", 
                EVPValuePredefinedFormatType.DateTimeFullDateLongTime),
            new VPValuePredefinedFormats("Standard", "General date/time pattern (short time)", "g", 
                EVPValuePredefinedFormatType.DateTimeGeneralDateShortTime),
            new VPValuePredefinedFormats("Standard", "General date/time pattern (long time)", "G", 
                EVPValuePredefinedFormatType.DateTimeGeneralDateLongTime),
            new VPValuePredefinedFormats("Standard", "Month day pattern", "M", EVPValuePredefinedFormatType.DateTimeMonthDay),
            new VPValuePredefinedFormats("Standard", "Round-trip date/time pattern", "O", 
                EVPValuePredefinedFormatType.DateTimeRoundTripDateTime),
            new VPValuePredefinedFormats("Standard", "RFC1123 pattern", "R", EVPValuePredefinedFormatType.DateTimeRfc1123),
            new VPValuePredefinedFormats("Standard", "Sortable date/time pattern; conforms to ISO 8601",
                "s", EVPValuePredefinedFormatType.DateTimeSortableDateIso8601),
            new VPValuePredefinedFormats("Standard", "Short time pattern", "t", EVPValuePredefinedFormatType.DateTimeShortTime),
            new VPValuePredefinedFormats("Standard", "Long time pattern", "T", EVPValuePredefinedFormatType.DateTimeLongTime),
            new VPValuePredefinedFormats("Standard", "Year month pattern", "Y", EVPValuePredefinedFormatType.DateTimeYearMonth),
            new VPValuePredefinedFormats("Custom", "Short date/time separated by 'at'", "yy-MM-dd HH:mm:ss.FFF",
                EVPValuePredefinedFormatType.DateTimeS7Format),
            new VPValuePredefinedFormats("Custom", "Short date/time in S7 Format", "yyyy-MM-dd",
                EVPValuePredefinedFormatType.DateTimeShortDateS7Format)
        };

        private static ListCollectionView _dateTimeCollectionView;
        /// <summary>
        /// Built the same way as the color view. With Category descending, the 13 Standard entries
        /// form the first group and the 2 Custom entries follow. Format strings are compared under
        /// culture rules, so case variants such as d and D end up next to each other.
        /// </summary>
        public static ListCollectionView PredefinedDateTimeFormats {
            get {
                if (_dateTimeCollectionView != null) return _dateTimeCollectionView;

                _dateTimeCollectionView = new ListCollectionView(DateTimeFormats);
                _dateTimeCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
                _dateTimeCollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Category",
                    System.ComponentModel.ListSortDirection.Descending));
                _dateTimeCollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Format",
                    System.ComponentModel.ListSortDirection.Ascending));
                return _dateTimeCollectionView;
            }
        }

        /// <summary>
        /// E16 and e16 request 16 digits after the decimal point in exponential form, so 1234.5
        /// becomes 1.2345000000000000E+003 with the uppercase specifier. F without a number uses
        /// the culture's default decimal count, while F1 and F4 fix it at one and four.
        /// </summary>
        private static readonly VPValuePredefinedFormats[] DoubleFormats = new[] {
            new VPValuePredefinedFormats("Standard", "Currency", "C", 
                EVPValuePredefinedFormatType.DoubleCurrency), 
            new VPValuePredefinedFormats("Standard", "Scientific/Exponential (Uppercase)", "E16", 
                EVPValuePredefinedFormatType.DoubleScientificUpperCase),
            new VPValuePredefinedFormats("Standard", "Scientific/Exponential (Lowercase)", "e16", 
                EVPValuePredefinedFormatType.DoubleScientificLowerCase), 
            new VPValuePredefinedFormats("Standard", "Fixed Point", "F", 
                EVPValuePredefinedFormatType.DoubleFixedPoint), 
            new VPValuePredefinedFormats("Standard", "Fixed Point (One Decimals)", "F1", 
                EVPValuePredefinedFormatType.DoubleFixedPointF1),
            new VPValuePredefinedFormats("Standard", "Fixed Point (Four Decimals)", "F4", 
                EVPValuePredefinedFormatType.DoubleFixedPointDecimals),
            new VPValuePredefinedFormats("Standard", "General", "G", 
                EVPValuePredefinedFormatType.DoubleGeneral), 
            new VPValuePredefinedFormats("Standard", "Number", "N", 
                EVPValuePredefinedFormatType.DoubleNumber), 
            new VPValuePredefinedFormats("Standard", "Percent", "P", 
                EVPValuePredefinedFormatType.DoublePercent), 
            new VPValuePredefinedFormats("Standard", "Roundtrip", "R", 
                EVPValuePredefinedFormatType.DoubleRoundtrip)
        };

        private static ListCollectionView _doubleCollectionView;
        /// <summary>
        /// All ten entries are Standard, so this view holds one group ordered by format string.
        /// </summary>
        public static ListCollectionView PredefinedDoubleFormats {
            get {
                if (_doubleCollectionView != null) return _doubleCollectionView;

                _doubleCollectionView = new ListCollectionView(DoubleFormats);
                _doubleCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
                _doubleCollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Category",
                    System.ComponentModel.ListSortDirection.Descending));
                _doubleCollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Format",
                    System.ComponentModel.ListSortDirection.Ascending));
                return _doubleCollectionView;
            }
        }

        /// <summary>
        /// The letter pairs N/n, D/d, B/b and P/p each differ only in case, and FormatType records
        /// which case the description names.
        /// </summary>
        private static readonly VPValuePredefinedFormats[] GuidFormats = new[] {
            new VPValuePredefinedFormats("Standard", "Digits Only (Uppercase)", "N",
                EVPValuePredefinedFormatType.GuidDigitsUpperCase),
            new VPValuePredefinedFormats("Standard", "Digits Only (Lowercase)", "n",
                EVPValuePredefinedFormatType.GuidDigitsLowerCase),
            new VPValuePredefinedFormats("Standard", "Separated Digits (Uppercase)", "D",
                EVPValuePredefinedFormatType.GuidSeparatedDigitsUpperCase),
            new VPValuePredefinedFormats("Standard", "Separated Digits (Lowercase)", "d",
                EVPValuePredefinedFormatType.GuidSeparatedDigitsLowerCase),
            new VPValuePredefinedFormats("Standard", "Separated Digits w/ brackets (Uppercase)", "B",
                EVPValuePredefinedFormatType.GuidSeparatedDigitsBracketsUpperCase),
            new VPValuePredefinedFormats("Standard", "Separated Digits w/ brackets (Lowercase)", "b",
                EVPValuePredefinedFormatType.GuidSeparatedDigitsBracketsLowerCase),
            new VPValuePredefinedFormats("Standard", "Separated Digits w/ parenthesis (Uppercase)", "P",
                EVPValuePredefinedFormatType.GuidSeparatedDigitsParenthesisUpperCase),
            new VPValuePredefinedFormats("Standard", "Separated Digits w/ parenthesis (Lowercase)", "p",
                EVPValuePredefinedFormatType.GuidSeparatedDigitsParenthesisLowerCase)
        };

        private static ListCollectionView _guidCollectionView;
        /// <summary>
        /// Same construction as the other views, giving a single Standard group sorted by format
        /// string.
        /// </summary>
        public static ListCollectionView PredefinedGuidFormats {
            get {
                if (_guidCollectionView != null) return _guidCollectionView;

                _guidCollectionView = new ListCollectionView(GuidFormats);
                _guidCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
                _guidCollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Category",
                    System.ComponentModel.ListSortDirection.Descending));
                _guidCollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Format",
                    System.ComponentModel.ListSortDirection.Ascending));
                return _guidCollectionView;
            }
        }

        /// <summary>
        /// A trailing 0 sets the precision to zero, so C0 shows 1234 as a currency amount without
        /// decimals and D0 shows it as 1234. X and x give hexadecimal in upper or lower case,
        /// turning 255 into FF or ff.
        /// </summary>
        private static readonly VPValuePredefinedFormats[] Int32Formats = new[] {
            new VPValuePredefinedFormats("Standard", "Currency", "C0", EVPValuePredefinedFormatType.NumericCurrency),
            new VPValuePredefinedFormats("Standard", "Decimal", "D0", EVPValuePredefinedFormatType.NumericDecimal),
            new VPValuePredefinedFormats("Standard", "Scientific/Exponential (Uppercase)", "E", 
                EVPValuePredefinedFormatType.NumericScientificUpperCase),
            new VPValuePredefinedFormats("Standard", "Scientific/Exponential (Lowercase)", "e", 
                EVPValuePredefinedFormatType.NumericScientificLowerCase),
            new VPValuePredefinedFormats("Standard", "Fixed Point", "F0", EVPValuePredefinedFormatType.NumericFixedPoint),
            new VPValuePredefinedFormats("Standard", "General", "G", EVPValuePredefinedFormatType.NumericGeneral),
            new VPValuePredefinedFormats("Standard", "Number", "N0", EVPValuePredefinedFormatType.NumericNumber),
            new VPValuePredefinedFormats("Standard", "Percent", "P0", EVPValuePredefinedFormatType.NumericPercent),
            new VPValuePredefinedFormats("Standard", "Hexadecimal (Uppercase)", "X", 
                EVPValuePredefinedFormatType.NumericHexUpperCase),
            new VPValuePredefinedFormats("Standard", "Hexadecimal (Lowercase)", "x", 
                EVPValuePredefinedFormatType.NumericHexLowerCase)
        };

        private static ListCollectionView _int32CollectionView;
        /// <summary>
        /// Cached on first read and shared by every binding, like the other views.
        /// </summary>
        public static ListCollectionView PredefinedInt32Formats {
            get {
                if (_int32CollectionView != null) return _int32CollectionView;

                _int32CollectionView = new ListCollectionView(Int32Formats);
                _int32CollectionView.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
                _int32CollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Category",
                    System.ComponentModel.ListSortDirection.Descending));
                _int32CollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Format",
                    System.ComponentModel.ListSortDirection.Ascending));
                return _int32CollectionView;
            }
        }

        /// <summary>
        /// Holds the same ten specifiers as Int32Formats but as separate instances, so the Int64
        /// view keeps its own sort and current item.
        /// </summary>
        private static readonly VPValuePredefinedFormats[] Int64Formats = new[] {
            new VPValuePredefinedFormats("Standard", "Currency", "C0", EVPValuePredefinedFormatType.NumericCurrency),
            new VPValuePredefinedFormats("Standard", "Decimal", "D0", EVPValuePredefinedFormatType.NumericDecimal),
            new VPValuePredefinedFormats("Standard", "Scientific/Exponential (Uppercase)", "E", 
                EVPValuePredefinedFormatType.NumericScientificUpperCase),
            new VPValuePredefinedFormats("Standard", "Scientific/Exponential (Lowercase)", "e", 
                EVPValuePredefinedFormatType.NumericScientificLowerCase),
            new VPValuePredefinedFormats("Standard", "Fixed Point", "F0", EVPValuePredefinedFormatType.NumericFixedPoint),
            new VPValuePredefinedFormats("Standard", "General", "G", EVPValuePredefinedFormatType.NumericGeneral),
            new VPValuePredefinedFormats("Standard", "Number", "N0", EVPValuePredefinedFormatType.NumericNumber),
            new VPValuePredefinedFormats("Standard", "Percent", "P0", EVPValuePredefinedFormatType.NumericPercent),
            new VPValuePredefinedFormats("Standard", "Hexadecimal (Uppercase)", "X", 
                EVPValuePredefinedFormatType.NumericHexUpperCase),
            new VPValuePredefinedFormats("Standard", "Hexadecimal (Lowercase)", "x", 
                EVPValuePredefinedFormatType.NumericHexLowerCase)
        };

        private static ListCollectionView _int64CollectionView;
        /// <summary>
        /// A separate view over its own array, so changing its current item does not affect the
        /// Int32 view.
        /// </summary>
        public static ListCollectionView PredefinedInt64Formats {
            get {
                if (_int64CollectionView != null) return _int64CollectionView;

                _int64CollectionView = new ListCollectionView(Int64Formats);
                _int64CollectionView.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
                _int64CollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Category",
                    System.ComponentModel.ListSortDirection.Descending));
                _int64CollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Format",
                    System.ComponentModel.ListSortDirection.Ascending));
                return _int64CollectionView;
            }
        }

        /// <summary>
        /// The Custom patterns put literal text in single quotes. Read as a .NET TimeSpan custom
        /// format, S5Time renders 1 hour, 2 minutes and 3.5 seconds as 1H_02M_03S_5MS, because FFF
        /// drops trailing zeros and 500 ms becomes 5.
        /// </summary>
        private static readonly VPValuePredefinedFormats[] TimeSpanFormats = new[] {
            new VPValuePredefinedFormats("Standard", "General pattern", "g", 
                EVPValuePredefinedFormatType.TimespanGeneral),
            new VPValuePredefinedFormats("Standard", "General pattern (with padding)", "G", 
                EVPValuePredefinedFormatType.TimespanGeneralWithPadding),
            new VPValuePredefinedFormats("Standard", "Time only pattern", "t", 
                EVPValuePredefinedFormatType.TimespanTimeOnly),
            new VPValuePredefinedFormats("Standard", "Time only pattern (with padding)", "T", 
                EVPValuePredefinedFormatType.TimespanTimeOnlyWithPadding),
            new VPValuePredefinedFormats("Custom", "TOD", "h:mm:ss.FFF", 
                EVPValuePredefinedFormatType.TimespanTimeOfDay),
            new VPValuePredefinedFormats("Custom", "IEC Time", "+d'D_'h'H_'mm'M_'ss'S_.'FFF'MS'",
                EVPValuePredefinedFormatType.TimespanIecTime),
            new VPValuePredefinedFormats("Custom", "S5Time", "h'H_'mm'M_'ss'S_'FFF'MS'", 
                EVPValuePredefinedFormatType.TimespanS5Time)
        };

        private static ListCollectionView _timeSpanCollectionView;
        /// <summary>
        /// With Category descending, the four Standard entries come first and the three Custom ones
        /// follow, each group ordered by format string.
        /// </summary>
        public static ListCollectionView PredefinedTimeSpanFormats {
            get {
                if (_timeSpanCollectionView != null) return _timeSpanCollectionView;

                _timeSpanCollectionView = new ListCollectionView(TimeSpanFormats);
                _timeSpanCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
                _timeSpanCollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Category",
                    System.ComponentModel.ListSortDirection.Descending));
                _timeSpanCollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Format",
                    System.ComponentModel.ListSortDirection.Ascending));
                return _timeSpanCollectionView;
            }
        }

        /// <summary>
        /// Enumerates the view in its current sorted and filtered order and returns the format of
        /// the first entry whose type matches. If formats is null or nothing matches, it returns an
        /// empty string. For example, PredefinedInt32Formats with NumericHexUpperCase returns X.
        /// The four mask entries belong to no view, so they cannot be found this way.
        /// </summary>
        public static string GetFormatByType(ListCollectionView formats, EVPValuePredefinedFormatType type) {
            if (formats != null) {
                foreach (var fmt in formats.OfType<VPValuePredefinedFormats>().Where(fmt => fmt.FormatType == type)) {
                    return fmt.Format;
                }
            }
            return "";
        }

        /// <summary>
        /// A null Format becomes an empty string, so a control showing an entry without a template
        /// displays its format string.
        /// </summary>
        public override string ToString() => Format ?? "";
    }
}
