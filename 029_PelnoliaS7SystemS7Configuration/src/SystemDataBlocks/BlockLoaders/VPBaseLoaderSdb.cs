/*
 * Loads the system block header from a raw SDB byte array; for SDB 0 it then loads the parameter
 * and component blocks and reads CPU rack, slot and MPI values at fixed positions. The SDB 0
 * loader needs the header first, because its start index comes from the header's parameter data
 * length.
 */
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.S7System.S7Configuration.Data;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.S7System.S7Configuration.Implementations;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockLoaders
{

	internal static class VPBaseLoaderSdb
	{
		public static bool LoadBinaryStream(byte[] stream, IVPS7SystemDataBlock sdb)
		{
			if (stream == null)
				return false;

			// Header einlesen
			if (sdb.SystemBlockHeader == null)
				sdb.SystemBlockHeader = new VPS7SystemBlockHeader(stream);
			else
				sdb.SystemBlockHeader.LoadBinaryStream(stream);

			return true;
		}
	}

	internal static class VPLoaderSdb0000
	{
		public static bool LoadBinaryStream(byte[] stream, VPS7SystemDataBlock sdb)
		{
			VPS7SystemDataBlock0000 sdb0000 = sdb as VPS7SystemDataBlock0000;
			if ((sdb0000 != null) && VPBaseLoaderSdb.LoadBinaryStream(stream, sdb))
			{
				sdb.ParameterBlock.LoadBinaryStream(stream);
				sdb.ComponentBlock.LoadBinaryStream(stream);

				// With 10 bytes of parameter data the index starts at 46 and the skips reach 91:
				// rack is byte 91, slot 92, the MPI flag byte 103, the high word 104-105 and the
				// low word 108-109.
				int parserIndex = 36 + sdb.SystemBlockHeader.ByteLenghtParameterData;
				parserIndex += 2;
				parserIndex += 0xC;
				parserIndex += 0xE;
				parserIndex += 0xC;
				parserIndex += 5;
				sdb0000.CpuRackNumber = stream[parserIndex++];
				sdb0000.CpuSlotNumber = stream[parserIndex++];
				parserIndex += 5;
				parserIndex += 5;
				byte mpiData = stream[parserIndex++];
				sdb0000.IsMpiNet = ByteHelper.GetBit(mpiData, 0);
				sdb0000.MpiSubNetHiWord = ByteHelper.Instance.MakeUShortRev(stream[parserIndex++], stream[parserIndex++]);
				parserIndex += 2;
				sdb0000.MpiSubNetLowWord = ByteHelper.Instance.MakeUShortRev(stream[parserIndex++], stream[parserIndex]);
			}
			return true;
		}
	}
}
