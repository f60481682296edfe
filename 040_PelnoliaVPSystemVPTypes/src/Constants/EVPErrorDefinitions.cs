namespace Pelnolia.VPSystem.VPTypes.Constants
{
    /// <summary>
    /// Text ids of the name syntax errors. The name checks report them as error id; NotAValidFormat
    /// is the id the variable helper also gives an empty name (100101001), the others follow it.
    /// </summary>
    public enum EVPErrorDefinitions
    {
        NotAValidFormat = 100101001,
        LessThanSignNotAllowed,
        GreaterThanSignNotAllowed,
        AtSignNotAllowed,
        DotNotAllowed,
        NumberSignNotAllowed,
        DollarSignNotAllowed,
        ApostrophNotAllowed,
        NoDoubleQuotes,
        NameMustNotStartsWithNumber,
        NoUnderscoreAtTheEnd,
        TwoUnderscoresNotAllowed,
        SubstitudeCharacterNotAllowed,
        SpecialCharacterNotAllowed,
        OnlyOnePartAllowed,
        KeyWordNotAllowed,
        SymbolKeyWordNotAllowed,
        TooManyLetters,
        UDTVarTooLong
    }
}
