using System;
using System.Xml.Serialization;
using Pelnolia.S7System.Contracts.Blocks;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.S7Block
{
	/// <summary>
	/// Statische Klasse für die Umwandlung des S7 Bausteintypen
	/// </summary>
	public static class S7BlockTypes
	{
		/// <summary>
		/// Umwandeln <see cref="S7BlockTypes">S7 Bausteintypen</see> in einen String
		/// </summary>
		/// <param name="blocktype">Bausteintyp</param>
		/// <returns>String oder leerer String</returns>
		public static String Parse(EVPBlockTypes blocktype)
		{
			switch (blocktype)
			{
				case EVPBlockTypes.OB:
					return "OB";
				case EVPBlockTypes.FB:
					return "FB";
				case EVPBlockTypes.DB:
					return "DB";
				case EVPBlockTypes.FC:
					return "FC";
				case EVPBlockTypes.SFC:
					return "SFC";
				case EVPBlockTypes.SFB:
					return "SFB";
				case EVPBlockTypes.SDB:
					return "SDB";
				case EVPBlockTypes.UDT:
					return "UDT";
				case EVPBlockTypes.DI:
					return "DI";
				default:
					// Any other enum value, UNKNOWN included, falls back to its enum name.
					return blocktype.ToString();
			}
		}
		/// <summary>
		/// Umwandeln <see cref="S7BlockTypes">S7 Bausteintypen</see> aus einen String
		/// </summary>
		/// <param name="blocktype">Bausteintyp</param>
		/// <returns>Bausteintyp, ansonsten <see cref="EVPBlockTypes.UnKnown"/> als default-Wert</returns>
		public static EVPBlockTypes Parse(string blocktype)
		{
			if (blocktype != null)
			{
				// Upper-cased first, then all leading 'V's are removed, so "vdb" and "VDB" both
				// give DB; null or any other text gives UNKNOWN.
				switch (blocktype.ToUpper().TrimStart('V'))
				{
					case "OB":
						return EVPBlockTypes.OB;
					case "FB":
						return EVPBlockTypes.FB;
					case "DB":
						return EVPBlockTypes.DB;
					case "FC":
						return EVPBlockTypes.FC;
					case "SDB":
						return EVPBlockTypes.SDB;
					case "SFC":
						return EVPBlockTypes.SFC;
					case "SFB":
						return EVPBlockTypes.SFB;
					case "UDT":
						return EVPBlockTypes.UDT;
					case "DI":
						return EVPBlockTypes.DI;
				}
			}
			return EVPBlockTypes.UnKnown;
		}
		/// <summary>
		/// Umwandeln  <see cref="S7BlockTypes">S7 Bausteintypen</see> wie im S7 Format üblich (short)
		/// </summary>
		/// <param name="blocktype">Bausteintyp</param>
		/// <returns>byte Wert</returns>
		public static byte Cast(EVPBlockTypes blocktype)
		{
			// The enum value is used as the byte code directly, so values above 255 are truncated.
			return (byte)blocktype;
		}
		/// <summary>
		/// Umwandeln  <see cref="S7BlockTypes">S7 Bausteintypen</see> im S7 Format in einen EVPBlockTypes
		/// </summary>
		/// <param name="blocktype">Bausteintyp</param>
		/// <returns>VP-Bausteintyp, ansonsten <see cref="EVPBlockTypes.UnKnown"/> als default-Wert</returns>
		public static EVPBlockTypes Cast(byte blocktype)
		{
			// Enum.IsDefined needs a boxed value of the enum's underlying type; it throws when a
			// byte is passed to an enum based on another type.
			return CheckType(blocktype) ? (EVPBlockTypes)blocktype : EVPBlockTypes.UnKnown;
		}
		/// <summary>
		/// Prüfen ob es einen korrekten Typen ensprechend <see cref="EVPBlockTypes"/> entspricht.
		/// </summary>
		/// <param name="enumValue"></param>
		/// <returns></returns>
		public static bool CheckType(object enumValue)
		{
			return Enum.IsDefined(typeof(EVPBlockTypes), enumValue);
		}
	}

	/// <summary>
	/// XML Serialisierung des Bausteintypen
	/// </summary>
	[XmlRoot("S7BlockType", Namespace = "", IsNullable = false)]
	[Serializable]
	public class VPS7BlockType :IVPS7BlockType
	{
		/// <summary>
		/// Type des Bausteines <see cref="EVPBlockTypes"/>
		/// </summary>
		[XmlAttribute]
		public EVPBlockTypes BlockType { get; set; }
		/// <summary>
		/// Nummer des Bausteines gemäß dem Step7 Format
		/// </summary>
		[XmlAttribute]
		public UInt16 BlockNumber { get; set; }

		/// <summary>
		/// Initialisiert eine Objekt
		/// </summary>
		public VPS7BlockType()
		{
			BlockType = EVPBlockTypes.UnKnown;
			BlockNumber = 0;
		}
		/// <summary>
		/// Initialisiert einen S7 Bausteintyp.
		/// </summary>
		/// <param name="type">Typ des Bausteins als Enum</param>
		/// <param name="number">Nummer des Bausteins</param>
		public VPS7BlockType(EVPBlockTypes type, UInt16 number)
		{
			BlockType = type;
			BlockNumber = number;
		}
		/// <summary>
		/// String des Bausteintypen in Step7 Format
		/// </summary>
		/// <returns>String im Format wie im S7 Manager</returns>
		public override string ToString()
		{
			// Joins the type text and the number with no separator, for example DB and 12 give
			// "DB12".
			return $"{S7BlockTypes.Parse(BlockType)}{BlockNumber}";	
		}
	}
}
