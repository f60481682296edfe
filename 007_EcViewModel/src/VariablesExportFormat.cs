namespace EcViewModel
{
    /// <summary>
    /// One format of the variable export: Type is the format name that EcExportVariables.Export
    /// takes, Name and Filter are text ids of the dialog title and the file filter, FileName the
    /// proposed file.
    /// </summary>
    public class VariablesExportFormat
    {
        public string Type { get; set; }

        public int Name { get; set; }

        public int Filter { get; set; }

        public string FileName { get; set; }
    }
}
