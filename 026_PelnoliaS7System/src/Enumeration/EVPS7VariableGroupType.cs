/*
 * Variable sections: Unknown 0, IN to VAR numbered 1 to 8, UserDefined 9.
 */
namespace Pelnolia.S7System.Enumeration
{
    public enum EVPS7VariableGroupType
    {
        Unknown = 0,
        IN,
        OUT,
        IN_OUT,
        STAT,
        TEMP,
        CONST,
        RETURN,
        VAR,

        UserDefined
    }
}
