/*
 * SQL Server column type strings for building table definitions, in two sets: a bare type, which
 * leaves nullability to the database's default, and the same type with NOT NULL appended.
 */
namespace Pelnolia.VPSystem.VPTypes.Constants
{
    public struct SVPDBTypeDefinitionConstants
    {
        #region type strings

        public const string DB_BIT = "Bit";
        public const string DB_BYTE = "TinyInt";
        public const string DB_INT16 = "SmallInt";
        public const string DB_INT32 = "Int";
        public const string DB_INT64 = "BigInt";
        public const string DB_GUID = "UniqueIdentifier";
        public const string DB_STRING64 = "NVarChar(64)";
        public const string DB_STRING100 = "NVarChar(100)";
        public const string DB_STRING255 = "NVarChar(255)";
        public const string DB_TEXT = "NText";
        public const string DB_BINARY = "VarBinary(MAX)";
        public const string DB_XML = "XML";
        public const string DB_VARIANT = "sql_variant";
        /// <summary>
        /// Unlike the other bare types, this string already holds NOT NULL and IDENTITY, so
        /// appending NOT NULL again would repeat it; IDENTITY without arguments numbers new rows
        /// from 1 in steps of 1.
        /// </summary>
        public const string DB_IDENTITY = "Int NOT NULL IDENTITY";

        #endregion type strings

        #region type strings NOT NULL

        public const string DB_BIT_NOTNULL = "Bit NOT NULL";
        public const string DB_BYTE_NOTNULL = "TinyInt NOT NULL";
        public const string DB_INT16_NOTNULL = "SmallInt NOT NULL";
        public const string DB_INT32_NOTNULL = "Int NOT NULL";
        public const string DB_INT64_NOTNULL = "BigInt NOT NULL";
        public const string DB_GUID_NOTNULL = "UniqueIdentifier NOT NULL";
        public const string DB_STRING64_NOTNULL = "NVarChar(64) NOT NULL";
        public const string DB_STRING100_NOTNULL = "NVarChar(100) NOT NULL";
        public const string DB_STRING255_NOTNULL = "NVarChar(255) NOT NULL";
        /// <summary>
        /// The one entry here that states NULL outright, so the column takes nulls whatever the
        /// database default is.
        /// </summary>
        public const string DB_STRING255_NULL = "NVarChar(255) NULL";
        public const string DB_TEXT_NOTNULL = "NText NOT NULL";

        #endregion type strings NOT NULL
    }
}
