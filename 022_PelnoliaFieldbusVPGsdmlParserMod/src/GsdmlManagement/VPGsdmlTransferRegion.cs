namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlManagement
{
    /// <summary>
    /// One transfer region that VPGsdmlWriter turns into a slot with one virtual submodule of a
    /// written I-device GSDML file. Ids and names follow the I-device transfer regions.
    /// </summary>
    public class VPGsdmlTransferRegion
    {
        private const string InputString = "Input";
        private const string OutputString = "Output";

        public int SlotNo { get; set; }

        public uint SubslotNo { get; set; } = 1;

        public bool IsDeviceOutput { get; set; }

        /// <summary>
        /// Length in bytes.
        /// </summary>
        public uint Length { get; set; }

        /// <summary>
        /// Info text of the virtual submodule (the region's comment).
        /// </summary>
        public string InfoText { get; set; } = string.Empty;

        /// <summary>
        /// Subslot 1 gives 1001.
        /// </summary>
        public uint SubmoduleIdentNumber => SubslotNo + 1000;

        public string IdSubmoduleItem => $"IDS_{SubslotNo}";

        public string TextIdSubmoduleName => "TID_Name_IDevice_SubMod_" + IdSubmoduleItem;

        public string TextIdInfoText => "TID_Info_IDevice_SubMod_" + IdSubmoduleItem;

        /// <summary>
        /// Swapped, the labels flip so the text reads from the other side of the transfer.
        /// </summary>
        public string TypeString(bool swappedIos)
        {
            return IsDeviceOutput == swappedIos ? InputString : OutputString;
        }

        /// <summary>
        /// For example 16 bytes, input, subslot 2 gives "16_Input_SubmoduleNo2".
        /// </summary>
        public string SubmoduleName(bool swappedIos)
        {
            return $"{Length}_{TypeString(swappedIos)}_SubmoduleNo{SubslotNo}";
        }
    }
}
