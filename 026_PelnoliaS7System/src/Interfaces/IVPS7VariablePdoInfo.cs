namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Contains necessary all PDO information to address a PLC subvariable in the <see cref="Type.S7Type.VPS7Type" />
    /// definition. Take an ESL representation <c>Statusslave001.bInputs.TIO_3rd_of_P_01.Device_Error_Slave_8</c> as an
    /// example, then Device_Error_Slave_8 <c>"is a leaf"</c> of a <c>Type.S7Type.VPS7Type</c> must contain a PDO index
    /// and a PDO subindex, for identifying the respective slot in the subvariable table of the type.
    /// </summary>
    public interface IVPS7VariablePdoInfo
    {
        /// <summary>
        /// Index of the PDO attribute of a subvariable contained in a complex variable type definition.
        /// </summary>
        int PdoIndex { get; set; }

        /// <summary>
        /// Subindex of the PDO attribute of the subvariable of a complex variable type definition.
        /// </summary>
        int PdoSubIndex { get; set; }
    }
}
