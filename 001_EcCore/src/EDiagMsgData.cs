namespace EcCore
{
	/// <summary>
	/// Data types of the value parameters of a diagnosis message; the numbers are the CoE data
	/// type indices that the low 12 bits of a parameter's flag word carry.
	/// </summary>
	public enum EDiagMsgData
	{
		EBit = 0x0001,

		ESint8 = 0x0002,

		ESint16 = 0x0003,

		ESint32 = 0x0004,

		EUsint8 = 0x0005,

		EUsint16 = 0x0006,

		EUsint32 = 0x0007
	}
}
