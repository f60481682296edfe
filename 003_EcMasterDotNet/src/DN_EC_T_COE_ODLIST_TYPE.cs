namespace EcMasterDotNet
{
    /// <summary>
    /// CoE object dictionary list types of the SDO information service: 0 asks for the list
    /// lengths, 1 for all objects.
    /// </summary>
    public enum DN_EC_T_COE_ODLIST_TYPE : uint
    {
        eLIST_SIZE = 0,
        ALL = 1,
        eALL_OBJ = ALL
    }
}
