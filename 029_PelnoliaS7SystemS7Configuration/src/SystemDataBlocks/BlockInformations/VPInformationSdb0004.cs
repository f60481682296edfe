namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations
{
    internal static class VPInformationSdb0004
    {
        /// <summary>
        /// Header, the time stamp sections (each as its bytes), components and trail.
        /// </summary>
        internal static string CreateInformations(VPS7SystemDataBlock0004 sdb)
        {
            var returnString = VPBaseInformationSdb.CreateHeaderInformation(sdb);
            returnString += System.Environment.NewLine;
            var sections = sdb.S7Sdb4Sections;
            // A null section list counts as 0 sections and the loop skips it.
            returnString += string.Format("Anzahl der Sektionen: {0}", sections?.Count ?? 0) + System.Environment.NewLine;
            for (var i = 0; sections != null && i < sections.Count; i++)
            {
                // Sections are numbered from 1 in the text, for example "Section 1 - [12 Bytes]:".
                returnString += string.Format("Section {0} - [{1} Bytes]:", i + 1, sections[i].Bytes.Length) + System.Environment.NewLine;
                returnString += VPBaseInformationSdb.CreateStreamString(sections[i].Bytes) + System.Environment.NewLine;
            }
            returnString += VPBaseInformationSdb.CreateComponentInformation(sdb);
            returnString += System.Environment.NewLine;
            returnString += VPBaseInformationSdb.CreateTrailInformation(sdb);
            return returnString;
        }
    }
}
