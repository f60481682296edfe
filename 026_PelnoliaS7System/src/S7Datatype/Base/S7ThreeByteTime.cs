namespace Pelnolia.S7System.S7Datatype.Base
{
    /// <summary>
    /// A time held in three bytes (big endian), read and written as its number like <see cref="S7ThreeByteDate"/>.
    /// </summary>
    internal class S7ThreeByteTime : S7ThreeByteDate
    {
        internal S7ThreeByteTime(string tag) : base(tag) { }

        public override EVPS7DataTypes Type { get { return EVPS7DataTypes.TIME; } }

        public override S7DataTypeBaseDefinition Clone() { return new S7ThreeByteTime(Tag); }
    }
}
