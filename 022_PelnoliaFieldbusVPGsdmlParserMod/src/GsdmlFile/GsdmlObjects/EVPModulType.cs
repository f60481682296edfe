/*
 * Kinds of module by data direction; Input, Output and Both alias the longer names' values.
 */
namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    public enum EVPModulType
    {
        NoDataModule,
        InputModule,
        OutputModule,
        InOutputModule,
        // Names the PROFINET model uses.
        Input = InputModule,
        Output = OutputModule,
        Both = InOutputModule
    };
}
