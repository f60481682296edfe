namespace EcEniEngine
{
    /// <summary>
    /// Access of a CoE entry per state, PDO mapping and the backup/setting flags.
    /// </summary>
    public class EcEniCoeOdFlags
    {
        public EcEniCoeOdAccessFlags PreOpAccess { get; set; }
        public EcEniCoeOdAccessFlags SafeOpAccess { get; set; }
        public EcEniCoeOdAccessFlags OpAccess { get; set; }
        public bool RxPdoMapping { get; set; }
        public bool TxPdoMapping { get; set; }
        public bool? Backup { get; set; }
        public bool? Setting { get; set; }

        static string Access(EcEniCoeOdAccessFlags access)
        {
            return access == EcEniCoeOdAccessFlags.EReadWrite ? "rw" : access == EcEniCoeOdAccessFlags.EReadOnly ? "ro" : access == EcEniCoeOdAccessFlags.EWriteOnly ? "wo" : "--";
        }

        /// <summary>
        /// Access in PREOP, SAFEOP and OP and the PDO mapping, e.g. "rw rw ro T".
        /// </summary>
        public override string ToString()
        {
            var mapping = RxPdoMapping && TxPdoMapping ? " TR" : RxPdoMapping ? " R" : TxPdoMapping ? " T" : "";
            return Access(PreOpAccess) + " " + Access(SafeOpAccess) + " " + Access(OpAccess) + mapping;
        }
    }
}
