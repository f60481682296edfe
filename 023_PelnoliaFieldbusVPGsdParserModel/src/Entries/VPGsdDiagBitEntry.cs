namespace Pelnolia.Fieldbus.VPGsdParser.Model.Entries
{
    /// <summary>
    /// Klasse zu VPGSD-Eintrag unit_diag_bit, der in unit_diag_type vorkommt
    /// </summary>
    public class VPGsdDiagBitEntry
    {
        /// unit_diag_bit
        public short BitPosition { get; set; }

        public string Text { get; set; }

        public VPGsdDiagBitEntry(VPGsdSimpleEntry simpleGsdEntry)
        {
            // The key's integer information is the bit number, cast to short.
            this.BitPosition = (short) simpleGsdEntry.IntKeyInfo;
            this.Text = simpleGsdEntry.StringValueOnly;
        }
    }


}
