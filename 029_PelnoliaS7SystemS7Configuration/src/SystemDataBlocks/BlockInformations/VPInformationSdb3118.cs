
/*
 * Produces the text report for an SDB of type 3118 in the same order as the other report builders:
 * type line, shared header text, optional extension header, each SdbInfos entry, then parameter
 * text, component count in hex, component entries, component text and trail text. A null extension
 * header, SdbInfos or component list is skipped rather than printed.
 */
namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations
{
	internal static class VPInformationSdb3118
	{
		public static string CreateInformations(VPS7SystemDataBlock3118 sdb)
		{
			var result = string.Format("SDB Type: {0}", sdb.TypeIdentifier);

			result += System.Environment.NewLine;

			result += VPBaseInformationSdb.CreateHeaderInformation(sdb);

			result += System.Environment.NewLine;

			if (sdb.ExtensionHeader != null)
			{
				result += sdb.ExtensionHeader.ToExtendedString();
				result += System.Environment.NewLine;
			}

			if (sdb.SdbInfos != null)
			{
				foreach (var info in sdb.SdbInfos)
				{
					result += info.ToExtendedString();
					result += System.Environment.NewLine;
				}
			}

			result += System.Environment.NewLine;

			result += VPBaseInformationSdb.CreateParameterInformation(sdb);

			result += System.Environment.NewLine;

			// {0:X} prints the count in uppercase hex without padding, so 26 components appear as
			// 0x1A.
			result += string.Format("Anzahl Baugruppen: 0x{0:X}", sdb.ComponentBlock.CountOfComponentInfos);
			result += System.Environment.NewLine;

			if (sdb.ComponentBlock.ComponentInfos != null)
			{
				foreach (var component in sdb.ComponentBlock.ComponentInfos)
				{
					result += component.ToExtendedString();
					result += System.Environment.NewLine;
				}
			}

			result += System.Environment.NewLine;

			result += VPBaseInformationSdb.CreateComponentInformation(sdb);

			result += System.Environment.NewLine;

			result += VPBaseInformationSdb.CreateTrailInformation(sdb);

			return result;
		}

	}
}
