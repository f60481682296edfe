namespace EcViewModel
{
    /// <summary>
    /// Text ids of the main dialog and its dialogs (this build's own numbers; the texts come
    /// from the language data).
    /// </summary>
    public static class LangId
    {
        public const int AboutProductName = 95001;
        public const int AboutVersion = 95002;
        public const int AboutCompanyName = 95003;
        public const int AboutEvaluation = 95004;
        public const int AboutOemUnlimitedInternal = 95005;
        public const int WebPageAddress = 95006;
        public const int DialogLoadConfigurationReadNotPossible = 95010;
        public const int DialogMainLoadingTemplate = 95011;
        public const int DialogSoEInitCmdAddTitle = 95012;
        public const int DialogSoEInitCmdEditTitle = 95013;
        public const int FileOpenDialogFilter = 95014;
        public const int FilterVariableTitle = 95015;
        public const int ProjectTemplateSelectOpenFileDialog = 95016;
        public const int TraceVariableAddTitle = 95017;
        public const int TraceVariableEditTitle = 95018;
        public const int VariableAddTitle = 95019;
        public const int VariableEditTitle = 95020;
    }
}
