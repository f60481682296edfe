/*
 * Declares the view model of one LED rail for a single byte, identified by its byte index and
 * operand. It carries a power LED, an Mf LED and eight bit LEDs, each with an on state and a
 * separate disabled flag, plus a visibility flag. Property change notifications let the view
 * redraw each LED.
 */
using System.ComponentModel;
using Pelnolia.VPSystem.VPTypes.Enumeration.Communication;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hardware
{
    public interface IVPLedByteRailViewModel : IVPViewModel, INotifyPropertyChanged
    {
        int ByteIndex { get; }

        EVPOperants Operant { get; }

        bool IsVisible { get; set; }

        bool LedPowerState { get; set; }

        bool LedMfState { get; set; }

        /// <summary>
        /// Bit LEDs are numbered 1 to 8, not 0 to 7.
        /// </summary>
        bool LedBit1State { get; set; }

        bool LedBit2State { get; set; }

        bool LedBit3State { get; set; }

        bool LedBit4State { get; set; }

        bool LedBit5State { get; set; }

        bool LedBit6State { get; set; }

        bool LedBit7State { get; set; }

        bool LedBit8State { get; set; }

        /// <summary>
        /// Each Disabled flag pairs with the state flag of the same name and is set separately from
        /// it.
        /// </summary>
        bool LedPowerStateDisabled { get; set; }

        bool LedMfStateDisabled { get; set; }

        bool LedBit1StateDisabled { get; set; }

        bool LedBit2StateDisabled { get; set; }

        bool LedBit3StateDisabled { get; set; }

        bool LedBit4StateDisabled { get; set; }

        bool LedBit5StateDisabled { get; set; }

        bool LedBit6StateDisabled { get; set; }

        bool LedBit7StateDisabled { get; set; }

        bool LedBit8StateDisabled { get; set; }
    }
}
