namespace Pelnolia.S7System.Enumeration
{
    public enum EVPDatatypeError
    {
        None = 0,

        /// <summary>
        /// These values are the compiler message numbers with the dots removed, for example
        /// 2.001.018 becomes 20010018.
        /// </summary>
        InvalidInstanceNumber = 20010018, //2.001.018 DB[ARRAY2].INSTANCENUMMER bei Datentyp ARRAY[1..5] ist unzulässig.
        InvalidArrayBounds = 20010020, //2.001.020 Der Datentyp ARRAY hat unzulässige Grenzen.
    }
}
