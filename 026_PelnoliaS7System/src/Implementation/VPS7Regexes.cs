/*
 * Regular expression fragments for S7 operand text. The pattern snippets are repeated inline in
 * the pointer patterns instead of being built from Whitespaces and FixpointNumber. IsLocalData is
 * built by concatenation when the type initialises, so it picks up NumberAndBitSeqeunce including
 * its trailing end anchor.
 */
#region directives

#endregion

namespace Pelnolia.S7System.Implementation
{
  public static class VPS7Regexes
  {
    public const string Whitespaces = @"([ \t])*";
    /// <summary>
    /// Digits with single underscores between them, e.g. "1_000"; a leading, trailing or doubled
    /// underscore breaks the match.
    /// </summary>
    public const string FixpointNumber = @"(\d(_?\d)*)";
    /// <summary>
    /// One to five digits, a dot and a bit index 0 to 7, anchored at the end, e.g. "12.7".
    /// </summary>
    public static string NumberAndBitSeqeunce = @"[0-9]?[0-9]?[0-9]?[0-9]?[0-9]\.[0-7]$";
    public static string PointerPointer = @"(P\#(([ \t])*((DB|DI)([ \t])*(\d(_?\d)*)([ \t])*\.)?([ \t])*(E|A|I|Q|M|DBX|DIX|L|P|V)?([ \t])*((\d(_?\d)*))\.((\d(_?\d)*))|\#?""([^""])*(""|$|\n)))";

    public static string IsLocalData = @"((L)([ \t])*" + NumberAndBitSeqeunce + @"|(LB|LW|LD)([ \t])*(\d(_?\d)*))";

    /// <summary>
    /// PointerPointer's address or quoted symbol, then a tab or space, a type keyword, a tab or
    /// space and a count, e.g. "P#DB5.DBX0.0 BYTE 10".
    /// </summary>
    public static string AnyPointer = @"(P\#(([ \t])*((DB|DI)([ \t])*((\d(_?\d)*))([ \t])*\.)?([ \t])*(I|Q|E|A|M|DBX|DIX|L|P|V)?([ \t])*(((\d(_?\d)*)))\.(((\d(_?\d)*)))|\#?""([^""])*(""|$|\n))(\t|\u0020)(BOOL|BYTE|CHAR|WORD|INT|DWORD|DINT|REAL|DATE|TOD|TIME|S5TIME|VOID)(\t|\u0020)((\d(_?\d)*)))";
    public static string AnyPointerTrailSequence = @"((\.?([ \t])*(E|A|I|Q|M|DBX|DIX|L|P|V)?([ \t])*(\d(_?\d)*)\.(\d(_?\d)*)|\#?""([^""])*(""|$|\n))(\t|\u0020)(BOOL|BYTE|CHAR|WORD|INT|DWORD|DINT|REAL|DATE|TOD|TIME|S5TIME|VOID)(\t|\u0020)(\d(_?\d)*))";
    public static string AnyPointerDataTypeDefinitionPart = @"((BOOL|BYTE|CHAR|WORD|INT|DWORD|DINT|REAL|DATE|TOD|TIME|S5TIME|VOID)(\t|\u0020)(\d(_?\d)*))";

  }
}
