using System;
using System.Text;
using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.S7Block
{
	/// <summary>
	/// Header eines S7-Bausteins - spezifische Informationen des Bausteins
	/// </summary>
	public class S7BlockHeader : IS7BinarySerialize, IDisposable
	{
		public const int HEADERLENGHT = 36;
		public const int HEADERLENGHT_PLUS = 42;
		public const UInt16 HEADERIDENTIFIER = 0x7070; //0x70 0x70 -> 0x7070 = 28784
		public const UInt16 HEADERIDENTIFIER_PLUS = 0x0700; //0x07 0x00 -> 0x0700 = 1792
		public const int POSLENGHT = 8;
		private UInt16 _identifier = HEADERIDENTIFIER;
		private byte _codeVersion = 3;
		private byte _isUnlinked = 2;
		private byte _generatorType = 7;
		private EVPBlockTypes _blockType;
		private UInt16 _blockNumber;
		private int _byteLenght = HEADERLENGHT;
		private byte _isKnowHowProtect;
		private S7TimeStamp _codeTimeStamp = new S7TimeStamp(VPBaseDateTimestamps.S7TimestampBase84Instance);
		private S7TimeStamp _headerTimeStamp = new S7TimeStamp(VPBaseDateTimestamps.S7TimestampBase84Instance);

		protected readonly StringBuilder CompareMessageBuilder = new StringBuilder();

		/// <summary>
		/// Nachricht über Abweichungen im Header bei <see cref="Compare"/>
		/// </summary>
		public string CompareMessage => CompareMessageBuilder.ToString();

		#region Properties
		/// <summary>
		/// Binäre Daten zu <see cref="S7BlockHeader"/>
		/// </summary>
		public byte[] Binary { get; set; }
		/// <summary>
		/// Zeitstempel (Header) vom Baustein (letzte Änderung)
		/// </summary>
		public S7TimeStamp HeaderTimeStamp
		{
			get { return _headerTimeStamp; }
			set { _headerTimeStamp = value; }
		}
		/// <summary>
		/// Zeitstempel (Code) vom Baustein (letzte Änderung)
		/// </summary>
		public S7TimeStamp CodeTimeStamp
		{
			get { return _codeTimeStamp; }
			set { _codeTimeStamp = value; }
		}
		/// <summary>
		/// Zugriffsschutz <see cref="S7BlockProperties"/>
		/// </summary>
		public byte IsKnowHowProtect
		{
			get { return _isKnowHowProtect; }
			set { _isKnowHowProtect = value; }
		}
		/// <summary>
		/// Bytelänge von kompletten Baustein-Code
		/// </summary>
		public int ByteLenght
		{
			get { return _byteLenght; }
			set { _byteLenght = value; }
		}
		/// <summary>
		/// Blocknummer des Bausteins
		/// </summary>
		public UInt16 BlockNumber
		{
			get { return _blockNumber; }
			set { _blockNumber = value; }
		}
		/// <summary>
		/// Typ des Bausteins - <see cref="S7BlockTypes"/>
		/// </summary>
		public EVPBlockTypes BlockType
		{
			get { return _blockType; }
			set { _blockType = value; }
		}
		/// <summary>
		/// Typ des Generators - Konstante für TIA Portal V10 Baukasten
		/// <remarks> 0x07 für OB, FB, DB, FC; 0x06 für UDT??</remarks> 
		/// </summary>
		public byte GeneratorType
		{
			get { return _generatorType; }
			set { _generatorType = value; }
		}
		/// <summary>
		/// Status Verlinkung (fest im S7 Compiler - 0x02 für den Simulator)
		/// <remarks> 0x02 für OB, FB, DB, FC, UDT; 0x03 für SDB</remarks>
		/// </summary>
		public byte IsUnlinked
		{
			get { return _isUnlinked; }
			set { _isUnlinked = value; }
		}
		/// <summary>
		/// Versionsnummer des Bausteins (fest im VP S7 Compiler - 0x03)
		/// <remarks> 0x03 für OB, FB, DB, FC, UDT; 0x04 für SFB, SFC, SDB</remarks>
		/// </summary>
		public byte CodeVersion
		{
			get { return _codeVersion; }
			set { _codeVersion = value; }
		}
		/// <summary>
		/// Identifikation - fester konstanter Wert = 0x7070 (28784)
		/// </summary>
		public ushort Identifier
		{
			get { return _identifier; }
			set { _identifier = value; }
		}
		/// <summary>
		/// Wird vom S7 Compiler verwendet (Main -> org manager -> download external source)
		/// </summary>
		public bool IsRegistered { get; set; }
		/// <summary>
		/// Zeitpunkt der letzten Schreiboperation
		/// </summary>
		public long LastWriting { get; set; }
		/// <summary>
		/// Verwendung unbekannt
		/// </summary>
		public bool IsChanged { get; set; }
		/// <summary>
		/// Verwendung unbekannt
		/// </summary>
		public bool HasError { get; set; }
		#endregion
		#region Constructors
		/// <summary>
		/// Erstellt einen Objekt
		/// </summary>
		public S7BlockHeader()
		{
		}
		/// <summary>
		/// Erstellt eine Objekt aus einen Byte-Array
		/// </summary>
		/// <param name="stream">Byte-Stream</param>
		public S7BlockHeader(byte[] stream)
		{
			ExtractBinaryStream(stream);
		}
		#endregion
		#region Functions
		/// <summary>
		/// Bytearray in dieses Objekt übertragen
		/// </summary>
		/// <param name="stream"></param>
		/// <returns></returns>
		public virtual bool ExtractBinaryStream(byte[] stream)
		{
			// Fewer than 36 bytes, a null stream or an unknown identifier return false and leave
			// the fields as they were, except that an unknown identifier has already overwritten
			// Identifier.
			if (stream == null || stream.Length < HEADERLENGHT) { return false; }
			var pos = 0;
			// The first two bytes are read big-endian, so 0x70 0x70 gives 0x7070 and 0x07 0x00
			// gives 0x0700; pos is left at 1, and each parser pre-increments from there.
			_identifier = ByteHelper.Instance.MakeUShortRev(stream[pos], stream[++pos]);
			if (_identifier != HEADERIDENTIFIER && _identifier != HEADERIDENTIFIER_PLUS) { return false; }
			//Header sdb
			if (_identifier == HEADERIDENTIFIER_PLUS)
			{
				// The 0x0700 layout fills only BlockType and BlockNumber; every other field keeps
				// its previous or default value.
				ParseHeaderPlus(stream, pos);
			}
			else
			{
				ParseHeader(stream, pos);
			}
			return true;
		}
		/// <summary>
		/// Parsen vom Byte-Array
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="pos"></param>
		private void ParseHeader(byte[] stream, int pos)
		{
			_codeVersion = stream[++pos];
			_isUnlinked = stream[++pos];
			_generatorType = stream[++pos];
			_blockType = S7BlockTypes.Cast(stream[++pos]);
			// Bytes 5..6 hold the block number and 7..10 the total length, both read with the Rev
			// helpers, matching the high-byte-first order that CreateBinaryStream writes.
			_blockNumber = ByteHelper.Instance.MakeUShortRev(stream[++pos], stream[++pos]);
			_byteLenght = ByteHelper.Instance.MakeInt32Rev(stream[++pos], stream[++pos], stream[++pos], stream[++pos]);
			// Skips bytes 11..13, which CreateBinaryStream writes as 0x80 0x00 0x00, so that the
			// know-how flag is read from byte 14.
			pos += 3;
			_isKnowHowProtect = stream[++pos];
			// The code timestamp starts at byte 15 and takes six bytes (four for time of day, two
			// for date); the header timestamp follows at byte 21.
			_codeTimeStamp.Parse(stream, ++pos);
			pos += 6;
			_headerTimeStamp.Parse(stream, pos);
			// Only the first 36 bytes are kept, so Binary never holds the block body even when a
			// whole block is passed in.
			Binary = new byte[HEADERLENGHT];
			Array.Copy(stream, 0, Binary, 0, HEADERLENGHT);
		}
		/// <summary>
		/// Plus -> andere Headerinformationen
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="pos"></param>
		private void ParseHeaderPlus(byte[] stream, int pos)
		{
			// Byte 2 is the block type here; byte 3 is skipped and bytes 4..5 hold the block
			// number.
			_blockType = S7BlockTypes.Cast(stream[++pos]); //0x4D bei Plus
			pos++; //0xD0 -> align?
			// The block number is read with MakeUShort, not the Rev form used in ParseHeader.
			_blockNumber = ByteHelper.Instance.MakeUShort(stream[++pos], stream[++pos]);
			// Keeps 42 bytes, but the entry check only guarantees 36, so a stream of 36 to 41
			// bytes with this identifier makes Array.Copy throw.
			Binary = new byte[HEADERLENGHT_PLUS];
			Array.Copy(stream, 0, Binary, 0, HEADERLENGHT_PLUS);
		}
		/// <summary>
		/// Convertiert ein Bytearray in die einzelnen Informationen von diesen Baustein.
		/// </summary>
		/// <param name="stream">Binäre Informationen vom Baustein</param>
		/// <returns>ob erfolgreich geladen</returns>
		public virtual bool LoadBinaryStream(byte[] stream)
		{
			return ExtractBinaryStream(stream);
		}
		/// <summary>
		/// Erstellt das Bytearray vom Header
		/// </summary>
		/// <returns>Bytearray des Headers</returns>
		public virtual byte[] CreateBinaryStream()
		{
			// Always builds the 36-byte layout, even when Identifier holds the 0x0700 value.
			var stream = new byte[HEADERLENGHT];
			var pos = 0;
			// ByteHelper is a shared instance used as a scratch register, so each value must be
			// loaded and its bytes read out before the next value is loaded.
			ByteHelper.Instance.UShort0 = _identifier;
			stream[pos] = ByteHelper.Instance.Byte1;
			stream[++pos] = ByteHelper.Instance.Byte0;
			stream[++pos] = _codeVersion;
			stream[++pos] = _isUnlinked;
			stream[++pos] = _generatorType;
			stream[++pos] = S7BlockTypes.Cast(_blockType);
			ByteHelper.Instance.UShort0 = _blockNumber;
			stream[++pos] = ByteHelper.Instance.Byte1;
			stream[++pos] = ByteHelper.Instance.Byte0;
			ByteHelper.Instance.Integer0 = _byteLenght;
			stream[++pos] = ByteHelper.Instance.Byte3;
			stream[++pos] = ByteHelper.Instance.Byte2;
			stream[++pos] = ByteHelper.Instance.Byte1;
			stream[++pos] = ByteHelper.Instance.Byte0;
			stream[++pos] = 0x80;
			stream[++pos] = 0x00;
			stream[++pos] = 0x00;
			stream[++pos] = _isKnowHowProtect;
			// Writing the header always stamps the code timestamp with the current time, so two
			// successive calls can give different bytes.
			_codeTimeStamp.CalcTimeStampNow();
			ByteHelper.Instance.Integer0 = _codeTimeStamp.TimeOfDay;
			stream[++pos] = ByteHelper.Instance.Byte3;
			stream[++pos] = ByteHelper.Instance.Byte2;
			stream[++pos] = ByteHelper.Instance.Byte1;
			stream[++pos] = ByteHelper.Instance.Byte0;
			ByteHelper.Instance.UShort0 = _codeTimeStamp.Date;
			//Englischer Zeitstempel (LSB - Zahl wird von unten, rückwärts gezählt und dann mod 0xFFFFFFFF gerechnet)
			stream[++pos] = ByteHelper.Instance.Byte1;
			stream[++pos] = ByteHelper.Instance.Byte0;
			ByteHelper.Instance.Integer0 = _headerTimeStamp.TimeOfDay;
			stream[++pos] = ByteHelper.Instance.Byte3;
			stream[++pos] = ByteHelper.Instance.Byte2;
			stream[++pos] = ByteHelper.Instance.Byte1;
			stream[++pos] = ByteHelper.Instance.Byte0;
			//Datum im S7 1984 Zeitstempel
			ByteHelper.Instance.UShort0 = _headerTimeStamp.Date;
			stream[++pos] = ByteHelper.Instance.Byte1;
			stream[++pos] = ByteHelper.Instance.Byte0;
			// Bytes 34..35 are written as zero and are not read back by ParseHeader.
			stream[++pos] = 0;
			stream[++pos] = 0;
			// Binary is replaced by the new stream, which Compare uses as the bytes of this side.
			Binary = stream;
			return stream;
		}
		/// <summary>
		/// Vergleicht zwei <see cref="S7BlockHeader"/>
		/// </summary>
		/// <param name="header"></param>
		/// <param name="ownerBlock"></param>
		/// <returns></returns>
		public virtual bool Compare(S7BlockHeader header, S7Block ownerBlock)
		{
			// Cleared first so that CompareMessage only describes the most recent call, including
			// calls that end early on null input.
			CompareMessageBuilder.Clear();
			if (header == null || ownerBlock == null) { return false; }
			// Binary is built only when it is missing, so a header parsed from bytes is compared
			// with its stored bytes and not with a rebuilt stream.
			if (Binary == null) { CreateBinaryStream(); }
			// Only a byte mismatch (-1) triggers the per-field checks; the header is reported as
			// different even when no listed field differs, for example when only the know-how flag
			// differs.
			if (GeneralFunctions.CompareByteArrays(Binary, header.Binary) == -1)
			{
				CompareMessageBuilder.AppendLine("Unterschiedlicher Header!");
				// A different block number is only written to the message; it sets no flag on the
				// owner block.
				if (_blockNumber != header.BlockNumber) { CompareMessageBuilder.AppendFormat("Blocknummer unterschiedlich: {0} -- {1} {2}", _blockNumber, header.BlockNumber, Environment.NewLine); }
				if (_blockType != header.BlockType)
				{
					CompareMessageBuilder.AppendFormat("Blocktyp unterschiedlich: {0} -- {1} {2}", _blockType, header.BlockType, Environment.NewLine);
					ownerBlock.SdbCompareInformation.IsHeaderDifferent = true;
				}
				if (_codeVersion != header.CodeVersion)
				{
					CompareMessageBuilder.AppendFormat("Code Version unterschiedlich: {0} -- {1} {2}", _codeVersion, header.CodeVersion, Environment.NewLine);
					ownerBlock.SdbCompareInformation.IsHeaderDifferent = true;
				}
				if(_generatorType != header.GeneratorType)
				{
					CompareMessageBuilder.AppendFormat("Gerneratortyp unterschiedlich: {0} -- {1} {2}", _generatorType, header.GeneratorType, Environment.NewLine);
					ownerBlock.SdbCompareInformation.IsHeaderDifferent = true;
				}
				if (_byteLenght != header.ByteLenght)
				{
					CompareMessageBuilder.AppendFormat("Dateigröße unterschiedlich: {0} -- {1} {2}", _byteLenght, header.ByteLenght, Environment.NewLine);
					// A length difference sets both the file size flag and the header flag.
					ownerBlock.SdbCompareInformation.IsFileSizeDifferent = true;
					ownerBlock.SdbCompareInformation.IsHeaderDifferent = true;
				}
				if (!_headerTimeStamp.Compare(header.HeaderTimeStamp))
				{
					CompareMessageBuilder.AppendFormat("Header Zeitstempel unterschiedlich: {0} -- {1} {2}", _headerTimeStamp.ToExtendedString(), header.HeaderTimeStamp.ToExtendedString(), Environment.NewLine);
					// Timestamp differences set their own flags and leave IsHeaderDifferent
					// unchanged.
					ownerBlock.SdbCompareInformation.IsHeaderTimeStampDifferent = true;
				}
				if (!_codeTimeStamp.Compare(header.CodeTimeStamp))
				{
					CompareMessageBuilder.AppendFormat("Code Zeitstempel unterschiedlich: {0} -- {1} {2}", _codeTimeStamp.ToExtendedString(), header.CodeTimeStamp.ToExtendedString(), Environment.NewLine);
					ownerBlock.SdbCompareInformation.IsCodeTimeStampDifferent = true;
				}
				return false;
			}
			return true;
		}
		/// <summary>
		/// Schreibt alle Werte ausführlich in einen String
		/// </summary>
		/// <returns>gefüllter String</returns>
		public virtual string ToExtendedString()
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendLine("SDB Header");
			builder.AppendFormat("Identifier: 0x{0:X}", _identifier);
			builder.AppendLine();
			builder.AppendFormat("CodeVersion: {0}", _codeVersion);
			builder.AppendLine();
			builder.AppendFormat("IsUnlinked: {0}", _isUnlinked);
			builder.AppendLine();
			builder.AppendFormat("GeneratorType: 0x{0:X}", _generatorType);
			builder.AppendLine();
			builder.AppendFormat("BlockType: 0x{0:X}", _blockType);
			builder.AppendLine();
			builder.AppendFormat("BlockNumber: {0}", _blockNumber);
			builder.AppendLine();
			builder.AppendFormat("ByteLenght: {0}", _byteLenght);
			builder.AppendLine();
			builder.AppendFormat("IsKnowHowProtect: {0}", _isKnowHowProtect);
			builder.AppendLine();
			builder.AppendFormat("Code Timestamp: {0}", _codeTimeStamp.ToExtendedString());
			builder.AppendLine();
			builder.AppendFormat("Header Timestamp: {0}", _headerTimeStamp.ToExtendedString());
			builder.AppendLine();
			return builder.ToString();
		}
		#endregion
		#region IDisposable Members
		/// <summary>
		/// Ressourcen freigeben.
		/// </summary>
		public void Dispose()
		{
			Binary = null;
		}
		#endregion
	}
}
