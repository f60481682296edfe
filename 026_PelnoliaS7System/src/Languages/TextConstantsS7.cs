namespace Pelnolia.S7System.Languages
{
    /// <summary>
    /// Text ids of the S7 system texts that are also kept as error ids of a variable.
    /// </summary>
    public enum TextConstantsS7
    {
        /// <summary>
        /// The name is used twice in its table; VPProjectVariableHelper reports this id.
        /// </summary>
        VarNameInUsedNoTooltipNumbered = 20010000,
        SymbolNameIsInvalidNumbered = 20001060,
        SymbolConsistencyAddressIsInvalidNumbered = 20001061,
        ButtonFixSymbolCaptionNumbered = 20001062,
        ButtonFixSymbolHintNumbered = 20001063,
        SymbolConsistencySymbolNameInvalidNumbered = 20001064
    }
}
