/*
 * Builds a multi-line text report for an SDB 150 block by string concatenation: the shared header
 * text, the Header150 details when present, a numbered list of sections with their byte sizes,
 * then the shared parameter text, the component count, each component's text, and the shared
 * component and trail texts. Every part ends in Environment.NewLine so that parts stay on separate
 * lines.
 */
using System.Linq;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations
{
	internal static class VPInformationSdb0150
	{
		public static string CreateInformations(VPS7SystemDataBlock0150 sdb)
		{
			string result = VPBaseInformationSdb.CreateHeaderInformation(sdb);

			result += System.Environment.NewLine;
			if (sdb.Header150 != null)
			{
				result += sdb.Header150.ToExtendedString();
			}

			int count = 0;

			result += System.Environment.NewLine;

			result += string.Format("Anzahl der Sektionen: {0}", sdb.Sections.Count) + System.Environment.NewLine;

			result += System.Environment.NewLine;
			foreach (VPS7150Section section in sdb.Sections)
			{
				// ++count runs before formatting, so sections are numbered from 1; a 12-byte
				// section listed third reads "Section Block 3 - [12 Bytes]:".
				result += string.Format("Section Block {0} - [{1} Bytes]:", ++count, section.Binary.Length) + System.Environment.NewLine;
				result += section.ToExtendedString();
				result += System.Environment.NewLine;
			}

			result += System.Environment.NewLine;

			result += VPBaseInformationSdb.CreateParameterInformation(sdb);

			result += System.Environment.NewLine;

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
