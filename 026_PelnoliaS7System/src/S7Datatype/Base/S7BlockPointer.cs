namespace Pelnolia.S7System.S7Datatype.Base
{
    /// <summary>
    /// Base of the block parameter types (BLOCK_OB, BLOCK_DB, BLOCK_FC, ...): a block number, two bytes in the S7 stream.
    /// </summary>
    internal abstract class S7BlockPointer : S7DataTypeBaseDefinition
    {
        internal S7BlockPointer(string tag) : base(tag) { }

        public override int SizeInByte { get { return 2; } }

        public override bool IsNumerical { get { return false; } }

        public override bool IsS7VariableType { get { return true; } }
    }
}
