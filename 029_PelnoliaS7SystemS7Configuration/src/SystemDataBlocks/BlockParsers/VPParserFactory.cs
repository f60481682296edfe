/*
 * Turns a raw SDB byte array into typed block objects. VPBaseParserSdb does the common work: it
 * stores the stream, reads the header, parameter, component and trail blocks, and copies the type
 * from a valid extension header. VPParserFactory routes certain block numbers to static parsers;
 * otherwise it runs the base parse so the type is set, then hands the block to the first
 * registered IVPSdbParser that accepts it, falling back to the base parse.
 */
using System;
using Pelnolia.S7System.S7Configuration.Data;
using Pelnolia.S7System.S7Configuration.Implementations;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockCreators;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockParsers
{
	public static class VPParserFactory
	{
		private static List<IVPSdbParser> _parsers;
		/// <summary>
		/// Registration inserts at index 0, so lookup runs in reverse order: 32768, 3119, 3107,
		/// 3003, 3118, 3002, 3100.
		/// </summary>
		static VPParserFactory()
		{
			_parsers = new List<IVPSdbParser>();
			RegisterParser(VPParserSdb3100.Instance);
			RegisterParser(VPParserSdb3002.Instance);
			RegisterParser(VPParserSdb3118.Instance);
			RegisterParser(VPParserSdb3003.Instance);
			RegisterParser(VPParserSdb3107.Instance);
			RegisterParser(VPParserSdb3119.Instance);
			RegisterParser(VPParserSdb32768.Instance);
		}

		/// <summary>
		/// Returns false for a parser already present by List.Contains equality; otherwise it puts
		/// the parser ahead of all others, so it wins over a built-in parser for the same type.
		/// </summary>
		public static bool RegisterParser(IVPSdbParser parser)
		{
			if (_parsers.Contains(parser))
				return false;

			_parsers.Insert(0, parser);

			return true;
		}
		internal static bool ExtractBinaryStream(byte[] stream, IVPS7SystemDataBlock sdb)
		{
			// defaults first
			switch (sdb.Identifier)
			{
				case 0:
					return VPParserSdb0000.ExtractBinaryStream(stream, sdb);
				case 1:
					return VPParserSdb0001.ExtractBinaryStream(stream, sdb);
				case 4:
					return VPParserSdb0004.ExtractBinaryStream(stream, sdb);
				case 7:
					return VPParserSdb0007.ExtractBinaryStream(stream, sdb);
				case 100:
				case 101:
				case 102:
				case 103:
					return VPParserSdb010X.ExtractBinaryStream(stream, sdb);
				case 122:
					return VPParserSdb012X.ExtractBinaryStream(stream, sdb);
				case 150:
					return VPParserSdb0150.ExtractBinaryStream(stream, sdb);

			}

			// CanParse checks need TypeIdentifier, which only the base parse sets, so a block
			// without a parameter stream is base-parsed first; the chosen parser then base-parses
			// again.
			if (sdb.ParameterBlock.ParameterStream == null)
				VPBaseParserSdb.ExtractBinaryStream(stream, sdb);

			byte[] data = sdb.ParameterBlock.ParameterStream;
			int offset = 0;

			// The extension header is read from the start of the parameter stream only to write
			// the block number and raw type to debug output; offset is not used afterwards.
			if (data != null)
			{
				var extHeader = new VPS7SdbExtensionComponentHeader();
				extHeader.ExtractBinaryStream(data, ref offset);
				VPDebugProvider.WriteLine(string.Format("SDBParser: Number {0}, Type 0x{1:X4}", sdb.Identifier, extHeader.SdbRawTypeIdentifier));
			}

			foreach (IVPSdbParser parser in _parsers)
			{
				if (parser.CanParse(sdb))
					return parser.ExtractBinaryStream(stream, sdb);
			}

			// defaults 
			return VPBaseParserSdb.ExtractBinaryStream(stream, sdb);
		}

		/// <summary>
		/// Creates the typed block for a base-parsed block through the first accepting parser;
		/// returns null when no registered parser accepts its type identifier.
		/// </summary>
		internal static IVPS7SystemDataBlock CreateSdbInstance(IVPS7SystemDataBlock defaultSdb)
		{
			foreach (IVPSdbParser parser in _parsers)
			{
				if (parser.CanParse(defaultSdb))
				{
					return parser.CreateInstance(defaultSdb);
				}
			}

			return null;
		}

	}

	internal static class VPParserSdb0000
	{
		/// <summary>
		/// After the base parse, SDB 0 reads rack, slot and MPI values using the same fixed skips
		/// as VPLoaderSdb0000, but only when the header reports component data; otherwise those
		/// fields keep their values.
		/// </summary>
		internal static bool ExtractBinaryStream(byte[] stream, IVPS7SystemDataBlock sdb)
		{
			var sdb0000 = sdb as VPS7SystemDataBlock0000;

			VPBaseParserSdb.ExtractBinaryStream(stream, sdb);

			if (sdb0000 != null)
			{
				int parserIndex = 36 + sdb.SystemBlockHeader.ByteLenghtParameterData;

				if (sdb.SystemBlockHeader.ByteLenghtComponentsData != 0)
				{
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
			}

			return true;
		}
	}
	internal static class VPParserSdb0001
	{
		/// <summary>
		/// Reads six 4-byte values from the start of the parameter stream: rack bits at 0-3, power
		/// supply bits at 4-7 and rack type codes at 8-23, so it needs at least 24 bytes.
		/// </summary>
		internal static bool ExtractBinaryStream(byte[] stream, IVPS7SystemDataBlock sdb)
		{
			var sdb0001 = sdb as VPS7SystemDataBlock0001;
			VPBaseParserSdb.ExtractBinaryStream(stream, sdb);

			if (sdb0001 != null)
			{
				int parserIndex = 0;

				if ((sdb.ParameterBlock != null) && (sdb.ParameterBlock.ParameterStream != null) && (sdb.ParameterBlock.ParameterStream.Length > 0))
				{
					byte[] data = sdb.ParameterBlock.ParameterStream;

					sdb0001.RackBits = (uint)ByteHelper.Instance.MakeInt32Rev(data[parserIndex], data[++parserIndex], data[++parserIndex], data[++parserIndex]);
					sdb0001.PowerSupplyBits = (uint)ByteHelper.Instance.MakeInt32Rev(data[++parserIndex], data[++parserIndex], data[++parserIndex], data[++parserIndex]);
					sdb0001.RackTypeCodes[0] = (uint)ByteHelper.Instance.MakeInt32Rev(data[++parserIndex], data[++parserIndex], data[++parserIndex], data[++parserIndex]);
					sdb0001.RackTypeCodes[1] = (uint)ByteHelper.Instance.MakeInt32Rev(data[++parserIndex], data[++parserIndex], data[++parserIndex], data[++parserIndex]);
					sdb0001.RackTypeCodes[2] = (uint)ByteHelper.Instance.MakeInt32Rev(data[++parserIndex], data[++parserIndex], data[++parserIndex], data[++parserIndex]);
					sdb0001.RackTypeCodes[3] = (uint)ByteHelper.Instance.MakeInt32Rev(data[++parserIndex], data[++parserIndex], data[++parserIndex], data[++parserIndex]);
				}
			}

			return true;
		}
	}
	internal class VPParserSdb3100 : IVPSdbParser
	{
		public static VPParserSdb3100 Instance = new VPParserSdb3100();

		public bool CanParse(IVPS7SystemDataBlock sdb)
		{
			if (sdb.TypeIdentifier == 3100)
				return true;
			return false;
		}
		/// <summary>
		/// Builds a fresh VPS7SystemDataBlock3100 with the same block number and parses the
		/// source's stored stream into it; returns null for other types.
		/// </summary>
		public IVPS7SystemDataBlock CreateInstance(IVPS7SystemDataBlock defaultSdb)
		{
			if (CanParse(defaultSdb))
			{
				var sdb = new VPS7SystemDataBlock3100((ushort)defaultSdb.Identifier);

				if (defaultSdb.Stream != null)
					ExtractBinaryStream(defaultSdb.Stream, sdb);
				return sdb;
			}

			return null;
		}
		public bool ExtractBinaryStream(byte[] stream, IVPS7SystemDataBlock sdb)
		{
			var sdb3100 = sdb as VPS7SystemDataBlock3100;

			VPBaseParserSdb.ExtractBinaryStream(stream, sdb);


			if ((sdb3100 != null) && (sdb.ParameterBlock.ParameterStream != null))
			{
				var parserIndex = 0;

				var data = sdb.ParameterBlock.ParameterStream;

				sdb3100.SubBlocks = new System.Collections.ObjectModel.Collection<VPS7Sdb3100SubBlock>();
				sdb3100.ExtensionHeader = new VPS7SdbExtensionComponentHeader();

				// The extension header sits at the start of the parameter stream and advances
				// parserIndex past itself, so sub-blocks begin right after it.
				sdb3100.ExtensionHeader.ExtractBinaryStream(data, ref parserIndex);

				// Blöcke einlesen
				while (parserIndex < data.Length)
				{
					var baseSdb = new VPS7Sdb3100SubBlock();

					// ParseHeader takes the index by value and only peeks at the identifier and
					// byte count; the index moves only in the switch below.
					baseSdb.ParseHeader(data, parserIndex);

					// An identifier of 0 or a zero byte count ends parsing; a zero count would
					// otherwise leave parserIndex in place in the default branch and repeat
					// forever.
					if (baseSdb.Identifier == 0x0000 || baseSdb.CountOfBytes == 0) break;

					// Known identifiers parse themselves and must advance parserIndex through the
					// ref argument, otherwise the loop reads the same sub-block again.
					switch (baseSdb.Identifier)
					{
						case 0xB00:
							var sdbB00 = new VPS7Sdb3100SubBlock0B00();
							sdbB00.ExtractBinaryStream(data, ref parserIndex);
							sdb3100.SubBlocks.Add(sdbB00);
							break;

						case 0x0400:
							var sdb0400 = new VPS7Sdb3100SubBlock0400();
							sdb0400.ExtractBinaryStream(data, ref parserIndex);
							sdb3100.SubBlocks.Add(sdb0400);
							break;
						case 0xFE00: //65024
							var sdbfe00 = new VPS7Sdb3100SubBlockFE00();
							sdbfe00.ExtractBinaryStream(data, ref parserIndex);
							sdb3100.SubBlocks.Add(sdbfe00);
							break;

						case 0x1800:
							var sdb1800 = new VPS7Sdb3100SubBlock1800();
							sdb1800.ExtractBinaryStream(data, ref parserIndex);
							sdb3100.SubBlocks.Add(sdb1800);
							break;
						case 0x0E00:
							var sdb0e00 = new VPS7Sdb3100SubBlock0E00();
							sdb0e00.ExtractBinaryStream(data, ref parserIndex);
							sdb3100.SubBlocks.Add(sdb0e00);
							break;

						// Unknown sub-blocks are kept with only their header and skipped by their
						// byte count, e.g. a 0x20-byte block at index 16 moves the index to 48.
						default:
							// unknow
							sdb3100.SubBlocks.Add(baseSdb);
							parserIndex += baseSdb.CountOfBytes;
							break;
					}
				}
			}

			return true;
		}
	}

	internal class VPParserSdb32768 : IVPSdbParser
	{
		public static VPParserSdb32768 Instance = new VPParserSdb32768();

		public bool CanParse(IVPS7SystemDataBlock sdb)
		{
			return sdb.TypeIdentifier == 32768;
		}
		/// <summary>
		/// The block is always created with number 32768 rather than the source block's number,
		/// then the stored stream is parsed into it.
		/// </summary>
		public IVPS7SystemDataBlock CreateInstance(IVPS7SystemDataBlock defaultSdb)
		{
			if (CanParse(defaultSdb))
			{
				var sdb = new VPSystemDataBlock32768(32768);
				if (defaultSdb.Stream != null)
					ExtractBinaryStream(defaultSdb.Stream, sdb);
				return sdb;
			}

			return null;
		}
		public bool ExtractBinaryStream(byte[] stream, IVPS7SystemDataBlock sdb)
		{
			VPBaseParserSdb.ExtractBinaryStream(stream, sdb);
			var sdb32768 = sdb as VPSystemDataBlock32768;
			if (sdb32768 != null)
			{
				// fixedOffset is the header length plus the parameter data length; every offset in
				// the container table and its entries is relative to it.
				int headerOffsetLength = sdb32768.Header.Binary.Length;
				var parameterOffsetLength = sdb32768.Header.ByteLenghtParameterData;
				var fixedOffset = headerOffsetLength + parameterOffsetLength;
				// Pointer to the SDB32770 Container List
				byte[] offsetArray = ByteHelper.GetBytes(stream, fixedOffset + 2, 2);
				// offset of the first container
				var arrayOffset = ByteHelper.Instance.MakeShort(offsetArray[1], offsetArray[0]) - 4;
				// count of the container
				var SdbContainerCount = arrayOffset / 4;

				// The 2-byte value at fixedOffset+2, minus 4, is the table size in bytes at 4
				// bytes per entry: a value of 16 gives 12 bytes, so 3 containers read from
				// fixedOffset+4.
				byte[] containerOffsets = ByteHelper.GetBytes(stream, fixedOffset + 4, SdbContainerCount * 4);
				List<Tuple<int, int>> sdb32770Offsets = new List<Tuple<int, int>>();
				for (int i = 0; i < SdbContainerCount; i++)
				{
					// Format of a container offset: 4 Bytes 
					// (2 Bytes startoffset of first Subblock (E2) / 2 Bytes of the relative start position of the pointer (E2,E3))
					byte[] subblockE2Offsets = ByteHelper.GetBytes(containerOffsets, i * 4, 2);
					// Entry values 0x20 and 0x50 place E2 at fixedOffset+32 and E3 at
					// fixedOffset+80; E2 is taken as running up to E3, so it is 48 bytes.
					var E2Offset = ByteHelper.Instance.MakeShort(subblockE2Offsets[1], subblockE2Offsets[0]) + fixedOffset;

					byte[] subblockE3offsets = ByteHelper.GetBytes(containerOffsets, 2 + i * 4, 2);
					var E3Offset = ByteHelper.Instance.MakeShort(subblockE3offsets[1], subblockE3offsets[0]) + fixedOffset;

					sdb32770Offsets.Add(new Tuple<int, int>(E2Offset, E3Offset));
				}

				// Parser for the subblock types E2 and E3
				VPSdb32768SubblockE2 subblockE2 = new VPSdb32768SubblockE2();

				VPSdb32768SubblockE3 subblockE3 = new VPSdb32768SubblockE3();


				// The same E2 and E3 parser objects fill a new container each time; E3's length
				// comes from the 2 bytes at its offset+2 and counts from E3's start.
				sdb32770Offsets.ForEach(subBlocks =>
				{
					//--------- analyze the sdb32770 container ----------//

					VPSdb32770Container realSdb32770 = new VPSdb32770Container();

					//add subblock E2 to the sdb32770 container
					subblockE2.ExtractBinaryStream(ByteHelper.GetBytes(stream, subBlocks.Item1, subBlocks.Item2 - subBlocks.Item1), realSdb32770);

					//get the length of the subblock E3
					byte[] subblockE3Length = ByteHelper.GetBytes(stream, subBlocks.Item2 + 2, 2);

					//add subblock E3 to the sdb32770 container
					subblockE3.ExtractBinaryStream(ByteHelper.GetBytes(stream, subBlocks.Item2, ByteHelper.Instance.MakeShort(subblockE3Length[1], subblockE3Length[0])), realSdb32770);
					sdb32768.Sdb32770ContainerList.Add(realSdb32770);
				});

			}

			return true;
		}
	}

	internal class VPParserSdb32770 : IVPSdbParser
	{
		public static VPParserSdb32770 Instance = new VPParserSdb32770();

		public bool CanParse(IVPS7SystemDataBlock sdb)
		{
			return sdb.TypeIdentifier == 32770;
		}
		public IVPS7SystemDataBlock CreateInstance(IVPS7SystemDataBlock defaultSdb)
		{
			if (CanParse(defaultSdb))
			{
				var sdb = new VPSystemDataBlock32770();
				if (defaultSdb.Stream != null)
					ExtractBinaryStream(defaultSdb.Stream, sdb);
				return sdb;
			}

			return null;
		}
		public bool ExtractBinaryStream(byte[] stream, IVPS7SystemDataBlock sdb)
		{
			VPBaseParserSdb.ExtractBinaryStream(stream, sdb);
			var sdb32770 = sdb as VPSystemDataBlock32770;
			if (sdb32770 != null)
			{
				int headerOffsetLength = sdb32770.Header.Binary.Length;
				var parameterOffsetLength = sdb32770.Header.ByteLenghtParameterData;
				var fixedOffset = headerOffsetLength + parameterOffsetLength;

				byte[] fileofLength = ByteHelper.GetBytes(stream, fixedOffset + 4, 4);
				int fileOflength = ByteHelper.Instance.MakeInt32(fileofLength[3], fileofLength[2], fileofLength[1], fileofLength[0]);
				// The length is accepted only if it fits after fixedOffset+8: with a 100-byte
				// stream and fixedOffset 40 at most 52 is allowed, and a negative or larger value
				// leaves FileByteArray unchanged.
				if (fileOflength >= 0 && fileOflength <= stream.Length - (fixedOffset + 8))
				{
					byte[] fileArray = ByteHelper.GetBytes(stream, fixedOffset + 8, fileOflength);
					sdb32770.FileByteArray = fileArray;
				}
			}
			return true;
		}
	}

	internal static class VPParserSdb0007
	{

		internal static bool ExtractBinaryStream(byte[] stream, IVPS7SystemDataBlock sdb)
		{

			VPBaseParserSdb.ExtractBinaryStream(stream, sdb);

			var sdb0007 = sdb as VPS7SystemDataBlock0007;

			if (sdb0007 != null)
			{
				sdb0007.ParameterBlock.ParameterGroups = new VPS7BlockParameterGroups();
				if ((sdb.ParameterBlock.ParameterStream != null) && (sdb.ParameterBlock.ParameterStream.Length > 0))
				{
					var pos = 0;
					while (pos <= sdb.ParameterBlock.ParameterStream.Length)
					{
						var group = new VPS7ParameterGroup(sdb0007);

						// Each group is seeded with length 22, identifier 1 and start index 0
						// before ExtractStream reads from pos; pos then advances by the ByteLenght
						// the group holds afterwards.
						group.ByteLenght = 22;
						group.GroupIdentifier = 1;
						group.ParameterStartIndex = 0;

						group.ExtractStream(sdb.ParameterBlock.ParameterStream, pos);
						sdb0007.ParameterBlock.ParameterGroups.Add(group);

						pos += group.ByteLenght;

						// A zero length, which would never advance, or pos reaching the end stops
						// the loop; a 66-byte stream of 22-byte groups yields groups at 0, 22 and
						// 44.
						if ((group.ByteLenght == 0) || (pos >= sdb.ParameterBlock.ParameterStream.Length))
							break;
					}
				}
			}

			return true;
		}
	}

	internal static class VPParserSdb010X
	{
		internal static bool ExtractBinaryStream(byte[] stream, IVPS7SystemDataBlock sdb)
		{

			var sdb010x = sdb as VPS7SystemDataBlock010X;

			VPBaseParserSdb.ExtractBinaryStream(stream, sdb);

			if (sdb010x != null)
			{
				sdb010x.ParameterBlock.ParameterGroups = new VPS7BlockParameterGroups();
				if ((sdb.ParameterBlock.ParameterStream != null) && (sdb.ParameterBlock.ParameterStream.Length > 0))
				{
					int parserIndex = 0;
					// The first two bytes give the slot count; slot n's parameter position follows
					// at bytes 2+2n and 3+2n through the pre-increments.
					ushort countOfSlots = ByteHelper.Instance.MakeUShortRev(sdb.ParameterBlock.ParameterStream[parserIndex], sdb.ParameterBlock.ParameterStream[++parserIndex]);
					sdb010x.S7100Sections = new Collection<VPS7100Section>();

					for (int n = 0; n < countOfSlots; n++)
					{
						var section = new VPS7100Section()
						{
							Slot = (ushort)(n + 1)
						};
						section.BytePosOfParameters = ByteHelper.Instance.MakeUShortRev(sdb.ParameterBlock.ParameterStream[++parserIndex], sdb.ParameterBlock.ParameterStream[++parserIndex]);
						// For block number 100 slots are shifted by 3, so the first entry becomes
						// slot 4 instead of 1.
						if (sdb.Header.BlockNumber == 100)
						{
							section.Slot += 3;
						}
						// A position of 0 or past the end leaves Binary unset; otherwise Binary
						// gets every byte from that position to the stream end, not only up to the
						// next slot's data, and a position equal to the length gives an empty
						// array.
						if (section.BytePosOfParameters > 0 && section.BytePosOfParameters <= sdb.ParameterBlock.ParameterStream.Length)
						{
							int countOfParameterData = sdb.ParameterBlock.ParameterStream.Length - section.BytePosOfParameters;
							byte[] parameterData = new byte[countOfParameterData];
							Array.Copy(sdb.ParameterBlock.ParameterStream, section.BytePosOfParameters, parameterData, 0, countOfParameterData);
							section.Binary = parameterData;
						}
						sdb010x.S7100Sections.Add(section);
					}
				}
			}

			return true;
		}
	}

	internal static class VPParserSdb012X
	{
		internal static bool ExtractBinaryStream(byte[] stream, IVPS7SystemDataBlock sdb)
		{
			VPBaseParserSdb.ExtractBinaryStream(stream, sdb);
			return true;
		}
	}

	public static class VPBaseParserSdb
	{
		/// <summary>
		/// A null or empty stream returns true with the block untouched; otherwise Stream and
		/// SystemBlockHeader are replaced, discarding earlier header data.
		/// </summary>
		public static bool ExtractBinaryStream(byte[] stream, IVPS7SystemDataBlock sdb)
		{
			if ((stream == null) || (stream.Length == 0))
				return true;

			sdb.Stream = stream;
			sdb.SystemBlockHeader = new VPS7SystemBlockHeader(sdb.Stream);

			// Standards laden, falls nichts übergeben
			if (sdb.Definition == null)
				sdb.Definition = VPCpuParameterFactory.LoadCpuStandardParameterDefinition(null, (ushort)sdb.Identifier);

			// The parameter block must be parsed before the type copy, since its extension header
			// is the only source of TypeCode and TypeIdentifier here; an invalid header leaves
			// both unchanged.
			sdb.ParameterBlock.ExtractBinaryStream(stream);

			if ((sdb.ParameterBlock.ExtensionComponentHeader != null) && (sdb.ParameterBlock.ExtensionComponentHeader.IsValid))
			{
				sdb.TypeCode = sdb.ParameterBlock.ExtensionComponentHeader.SdbRawTypeIdentifier;
				sdb.TypeIdentifier = sdb.ParameterBlock.ExtensionComponentHeader.SdbTypeIdentifier;
			}
			sdb.ComponentBlock.ExtractBinaryStream(stream);
			sdb.TrailBlock.ExtractBinaryStream(stream);

			return true;
		}
	}

	internal static class VPParserSdb0004
	{
		internal static bool ExtractBinaryStream(byte[] stream, IVPS7SystemDataBlock sdb)
		{
			var sdb0004 = sdb as VPS7SystemDataBlock0004;

			VPBaseParserSdb.ExtractBinaryStream(stream, sdb);

			if ((sdb0004 != null) && sdb0004.ParameterBlock != null && (sdb0004.ParameterBlock.ParameterStream != null) && (sdb0004.ParameterBlock.ParameterStream.Length > 0))
			{
				int parserIndex = 0;
				// The section count comes from bytes 0 and 1, leaving parserIndex at 1; after
				// skipping 2 bytes per section the first section is read at 1+2×count, e.g. index
				// 7 for 3 sections.
				int countOfSdb4Sections = ByteHelper.Instance.MakeUShort(sdb0004.ParameterBlock.ParameterStream[parserIndex], sdb0004.ParameterBlock.ParameterStream[++parserIndex]);
				sdb0004.S7Sdb4Sections = new System.Collections.ObjectModel.Collection<VPS7Sdb4Section>();
				parserIndex += 2 * countOfSdb4Sections;
				for (int n = 0; n < countOfSdb4Sections; n++)
				{
					VPS7Sdb4Section section = new VPS7Sdb4Section();
					section.ExtractBinaryStream(sdb0004.ParameterBlock.ParameterStream, ref parserIndex);
					sdb0004.S7Sdb4Sections.Add(section);
				}
			}

			return true;
		}
	}
}
