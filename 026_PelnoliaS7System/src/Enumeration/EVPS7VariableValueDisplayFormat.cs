/*
 * Display formats for variable values, numbered 0 to 18 in order, plus DisplayBaseFormat at 0xFF.
 */
using System;

namespace Pelnolia.S7System.Enumeration
{
    public enum EVPS7VariableValueDisplayFormat
    {
        BoolFormat = 0,
        BinaryFormat,
        DecimalFormat,
        HexFormat,
        CharFormat,
        RealFormat,
        S5TimeFormat,
        DateFormat,
        TimeFormat,
        DateTimeFormat,
        TimeOfDayFormat,
        PointerFormat,
        CounterFormat,
        TimerFormat,
        StringFormat,
        /// <summary>
        /// These four members are obsolete with error set to true, so any use fails to compile, yet
        /// they still take the values 15 to 18.
        /// </summary>
        [Obsolete("Not available at time!", true)] BcdFormat,
        [Obsolete("Not available at time!", true)] OctalFormat,
        [Obsolete("Not available at time!", true)] SignedDecimalFormat,
        [Obsolete("Not available at time!", true)] UnSignedDecimalFormat,

        //use only to declare default display format in DisplayFormatSwitcher
        DisplayBaseFormat = 0xFF
    }
}
