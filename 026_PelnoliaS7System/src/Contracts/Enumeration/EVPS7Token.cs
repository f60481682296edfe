namespace Pelnolia.S7System.Contracts.Enumeration
{
    /// <summary>
    /// Ids of the STL tokens whose text differs per mnemonic (German E/A/PE/PA/Z, international I/Q/PI/PQ/C).
    /// The ids are the "id" attributes of Templates/TokenDefinitions.xml.
    /// </summary>
    public enum EVPS7Token
    {
        Default = 0,
        Unknown = 1,
        EOF = 2,
        Counter = 3,
        CAreaToken = 4,
        EPipeToken = 10,
        EEqualToken = 11,
        EPushToken = 12,
        EPopToken = 13,
        EBitToken = 14,
        APipeToken = 20,
        AEqualToken = 21,
        APushToken = 22,
        APopToken = 23,
        ABitToken = 24,
        PEPipeToken = 30,
        PEEqualToken = 31,
        PEPushToken = 32,
        PEPopToken = 33,
        PEBitToken = 34,
        PAPipeToken = 40,
        PAEqualToken = 41,
        PAPushToken = 42,
        PAPopToken = 43,
        PABitToken = 44
    }
}
