/*
 * uint dialog button codes: the standard buttons are single bits that can be OR-ed, while the user
 * buttons are 0xF0000000 plus a running number 1 to 19.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    public enum EVPDialogButtonTypes : uint
    {
        None = 0x00000000,
        OkButton = 0x00000001,
        CancelButton = 0x00000002,
        NoButton = 0x00000004,
        YesButton = 0x00000008,
        PreviousButton = 0x00000020,
        NextButton = 0x00000040,
        DoneButton = 0x00000080,
        HelpButton = 0x00000100,
        /// <summary>
        /// User buttons are not bits: UserButton3 (0xF0000003) equals UserButton1 | UserButton2,
        /// and UserButton1 shares its low bit with OkButton, so (value &amp; OkButton) != 0 is true
        /// for UserButton1 too; compare user buttons with ==.
        /// </summary>
        UserButton1 = 0xF0000001,
        UserButton2 = 0xF0000002,
        UserButton3 = 0xF0000003,
        UserButton4 = 0xF0000004,
        UserButton5 = 0xF0000005,
        UserButton6 = 0xF0000006,
        UserButton7 = 0xF0000007,
        UserButton8 = 0xF0000008,
        UserButton9 = 0xF0000009,
        UserButton10 = 0xF000000A,
        UserButton11 = 0xF000000B,
        UserButton12 = 0xF000000C,
        UserButton13 = 0xF000000D,
        UserButton14 = 0xF000000E,
        UserButton15 = 0xF000000F,
        UserButton16 = 0xF0000010,
        UserButton17 = 0xF0000011,
        UserButton18 = 0xF0000012,
        UserButton19 = 0xF0000013,
    }
}
