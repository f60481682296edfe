namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockParsers
{
    using System;
    using System.Collections.ObjectModel;
    using global::Pelnolia.S7System.S7Configuration.Implementations;
    using global::Pelnolia.VPSystem.VPFunctions;
    using global::Pelnolia.VPSystem.VPManagement;
    using global::Pelnolia.VPSystem.VPManagement.Logging;

    /// <summary>
    /// Class to parse the 0150 system data block
    /// </summary>
    internal static class VPParserSdb0150
    {
        /// <summary>
        /// Extract the binary stream content to this SDB object
        /// </summary>
        /// <param name="stream">binary stream with device specific data content</param>
        /// <param name="sdb">Sdb element</param>
        /// <returns>True when success, otherwise an exception will be thrown or false is returned</returns>
        internal static bool ExtractBinaryStream(byte[] stream, IVPS7SystemDataBlock sdb)
        {
            // Null when the block is not a 0150 block; then only the common fields are extracted
            // and true is still returned.
            VPS7SystemDataBlock0150 sdb150 = sdb as VPS7SystemDataBlock0150;
            // Runs for every block, typed or not, before the 0150 specific stream is read.
            VPBaseParserSdb.ExtractBinaryStream(stream, sdb);
            if (sdb150 != null)
            {
                try
                {
                    // Groups are reset first, so even an empty parameter stream leaves an empty
                    // group collection.
                    sdb150.ParameterBlock.ParameterGroups = new VPS7BlockParameterGroups();

                    // With a null or empty stream, Header150 and Sections keep their previous
                    // values.
                    if (sdb150.ParameterBlock.ParameterStream != null && sdb150.ParameterBlock.ParameterStream.Length > 0)
                    {
                        // Header section is 16 bytes long
                        Byte[] tmpBytes = new Byte[16];
                        // A stream shorter than 16 bytes makes Array.Copy throw ArgumentException,
                        // which is caught below and turns into a false result.
                        Array.Copy(sdb150.ParameterBlock.ParameterStream, 0, tmpBytes, 0, 16);
                        VPS7150Header header150 = new VPS7150Header();
                        header150.ExtractBinary(tmpBytes);
                        sdb150.Header150 = header150;

                        Collection<VPS7150Section> sections = new Collection<VPS7150Section>();
                        int arrayPos;
                        // An offset of 0 means the first section is absent.
                        if (header150.OffsetFirstSection > 0)
                        {
                            // Length is the distance between the two offsets, e.g. first 32 and
                            // second 288 give 256 bytes copied from position 36. It goes negative
                            // when the second offset is 0 or lies before the first.
                            int countBytes = header150.OffsetSecondSection - header150.OffsetFirstSection;
                            if (countBytes < 0)
                            {
                                countBytes = header150.OffsetFirstSection;
                            }

                            // skip 4 Byte Start and process section list
                            arrayPos = header150.OffsetFirstSection + 4;

                            // Applies only without a second section and when both length bytes lie
                            // inside the stream; the stream value can only enlarge countBytes,
                            // never shrink it.
                            if (header150.OffsetSecondSection == 0 && arrayPos + 1 < sdb150.ParameterBlock.ParameterStream.Length)
                            {
                                // No second section -> take the length given in the stream when it is larger
                                var testLength = VPSystem.VPFunctions.ByteHelper.Instance.MakeShortRev(sdb150.ParameterBlock.ParameterStream[arrayPos], sdb150.ParameterBlock.ParameterStream[arrayPos + 1]);
                                if (testLength > countBytes)
                                {
                                    countBytes = testLength;
                                }
                            }

                            // Build the first section
                            Byte[] tmpSection = new Byte[countBytes];
                            // Copying past the stream end throws ArgumentException, so Sections is
                            // not replaced.
                            Array.Copy(sdb150.ParameterBlock.ParameterStream, arrayPos, tmpSection, 0, tmpSection.Length);
                            VPS7150Section section150 = new VPS7150Section();
                            section150.ExtractBinary(tmpSection);
                            sections.Add(section150);
                        }

                        // Check if second chunk is available: Second trace section length may exceed 2048, so we must parse given stream fully
                        if (header150.OffsetSecondSection > 0)
                        {
                            // The second section runs to the stream end minus its 4 start bytes,
                            // e.g. stream length 3000 and offset 600 give 2396 bytes from position
                            // 604.
                            int countBytes = sdb150.ParameterBlock.ParameterStream.Length - header150.OffsetSecondSection - 4;

                            // skip 4 Byte Start and process section list
                            arrayPos = header150.OffsetSecondSection + 4;
                            byte[] tmpSection = new byte[countBytes];
                            Array.Copy(sdb150.ParameterBlock.ParameterStream, arrayPos, tmpSection, 0, tmpSection.Length);
                            var section150 = new VPS7150Section();
                            section150.ExtractBinary(tmpSection);
                            sections.Add(section150);
                        }

                        // Header150 is already assigned at this point; Sections is only replaced
                        // when every section parsed.
                        sdb150.Sections = sections;
                    }
                }
                catch (ArgumentException ex)
                {
                    VPLoggingFunctions.Write(sdb, ex.Message + " \nSource: " + ex.Source, VPLogCategory.Error);
                    VPBindingManager.Instance.LogManager.Write(sdb, " \nType: VPParserSDB150" + ex.TargetSite.ReflectedType + " \nTargetSite: " + ex.TargetSite + "\nCallStack: " + ex.StackTrace);
                    return false;
                }
            }

            // Also true for blocks of another type and for an empty parameter stream.
            return true;
        }

        #region Private Methods
        /// <summary>
        /// Read the sections of the component sdb-0150 forcing a maximum number of sections even when this maximum number is not present
        /// </summary>
        /// <param name="sdb150">VPSdb0150 reference to sdb with the binary content</param>
        /// <param name="sections">List of sections to append found valid section to</param>
        private static void ReadSectionsFromSimaticManagerBinary(VPS7SystemDataBlock0150 sdb150, Collection<VPS7150Section> sections)
        {
            // for loop requires the highest possible entries (work around if actually less sections are given)
            int arrayPos = 4;
            short numberOfSections = VPSystem.VPFunctions.ByteHelper.Instance.MakeShortRev(sdb150.ParameterBlock.ParameterStream[arrayPos], sdb150.ParameterBlock.ParameterStream[arrayPos + 1]);
            int[] offsets = new int[numberOfSections];
            arrayPos = arrayPos + 6;
            for (Int32 i = 0; i < numberOfSections; ++i)
            {
                offsets[i] = VPSystem.VPFunctions.ByteHelper.Instance.MakeShortRev(sdb150.ParameterBlock.ParameterStream[arrayPos], sdb150.ParameterBlock.ParameterStream[arrayPos + 1]);
                arrayPos = arrayPos + 2;
            }

            for (Int32 i = 0; i < numberOfSections; ++i)
            {
                if (offsets[i] != 0)
                {
                    arrayPos = offsets[i] + 4;
                    short sectionSize = VPSystem.VPFunctions.ByteHelper.Instance.MakeShortRev(sdb150.ParameterBlock.ParameterStream[arrayPos], sdb150.ParameterBlock.ParameterStream[arrayPos + 1]);
                    VPSystem.VPFunctions.ByteHelper.Instance.MakeShortRev(sdb150.ParameterBlock.ParameterStream[arrayPos + 4], sdb150.ParameterBlock.ParameterStream[arrayPos + 5]);
                    VPSystem.VPFunctions.ByteHelper.Instance.MakeShortRev(sdb150.ParameterBlock.ParameterStream[arrayPos + 6], sdb150.ParameterBlock.ParameterStream[arrayPos + 7]);
                    if (sectionSize > 0)
                    {
                        byte[] tmpBytes = new byte[sectionSize];

                        Array.Copy(sdb150.ParameterBlock.ParameterStream, arrayPos, tmpBytes, 0, tmpBytes.Length);
                        VPS7150Section section150 = new VPS7150Section();
                        section150.ExtractBinary(tmpBytes);
                        sections.Add(section150);
                    }
                }
            }
        }
        #endregion Private Methods
    }
}
