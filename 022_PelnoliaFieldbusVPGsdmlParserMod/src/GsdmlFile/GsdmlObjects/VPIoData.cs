/*
 * Wraps an IO data element. Parse reads the status lengths and F-IO structure attributes, then
 * builds input and output settings from the first Input and Output descendants. Whether the
 * element describes a diagnostic address is derived from those two settings objects, and
 * VPModuleItem copies that flag from its default submodule.
 */
namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    public class VPIoData : VPGsdmlObject
    {
        public ushort IopsLength { get; set; }

        public ushort IocsLength { get; set; }

        public byte FIoStructureDescVersion { get; set; }

        public uint FIoStructureDescCrc { get; set; }

        public VPIoDataSettings InputSettings { get; set; }
        public VPIoDataSettings OutputSettings { get; set; }

        public bool IsDiagnosticAddress { get; set; }

        public VPIoData(VPGsdmlFile owner) : base(owner)
        {
        }

        public override bool Parse()
        {
            if (!base.Parse())
            {
                return false;
            }

            if (RootObject == null)
            {
                return false;
            }

            IopsLength = GetAttributeAsUint16(RootObject, "IOPS_Length");
            IocsLength = GetAttributeAsUint16(RootObject, "IOCS_Length");
            FIoStructureDescVersion = GetAttributeAsUint8(RootObject, "F_IO_StructureDescVersion");
            // F_IO_StructureDescCRC uses the 32-bit reader, which falls back to
            // VPStringHelper.AnyStringToInt when decimal parsing fails.
            FIoStructureDescCrc = GetAttributeAsUint32(RootObject, "F_IO_StructureDescCRC");

            InputSettings = new VPIoDataSettings(OwnerGsdmlFile);
            InputSettings.RootObject = SelectElement(RootObject, "Input");
            InputSettings.Parse();

            OutputSettings = new VPIoDataSettings(OwnerGsdmlFile);
            OutputSettings.RootObject = SelectElement(RootObject, "Output");
            OutputSettings.Parse();

            // Ist es eine Dignoseadresse?
            if (InputSettings.DataItems == null && OutputSettings.DataItems == null)
            {
                // DataItems stays null only when the settings Parse stopped early because no Input
                // or Output element was found. An Input element with no DataItem children gives an
                // empty list, so that element counts as not diagnostic.
                IsDiagnosticAddress = true;
            }
            else
            {
                IsDiagnosticAddress = false;
            }

            return true;
        }
    }
}
