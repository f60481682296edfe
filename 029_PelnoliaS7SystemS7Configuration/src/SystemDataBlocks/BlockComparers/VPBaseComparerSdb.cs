/*
 * Compares two system data blocks part by part and records the result on the source block. The
 * header, parameter stream, component stream and trail stream are checked in order. Each
 * difference appends a message to the source block's SdbCompareInformation and can set a
 * per-section flag. When the parameter bytes differ, the parameter groups are walked, and nested
 * sub-parameters are then walked recursively, to list individual value mismatches. Type-specific
 * comparers call Compare first and read its flags afterwards.
 */
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Block;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockComparers
{
    public static class VPBaseComparerSdb
    {
        /// <summary>
        /// Returns true only when header, parameter, component and trail checks all pass. A length
        /// mismatch alone only adds a message; the byte comparison that follows it decides success.
        /// </summary>
        public static bool Compare(IVPS7SystemDataBlock sourceBlock, IVPS7SystemDataBlock compareBlock)
        {
            // A null source returns false before any compare information is created or reset.
            // Otherwise the information is replaced on every call, so messages from earlier runs
            // are dropped.
            if (sourceBlock == null) return false;
            ((VPS7SystemDataBlock)sourceBlock).SdbCompareInformation = new VPSdbCompareInformation();

            bool success = true;

            var sdb = compareBlock as VPS7SystemDataBlock;

            // A compare block that is not a VPS7SystemDataBlock, including null, gets one message
            // and returns false without any section checks.
            if (sdb == null)
            {
                sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendFormat("Wrong object to compare [{0}]!", compareBlock != null ? compareBlock.GetType().ToString() : "null");
                return false;
            }

            if (!sourceBlock.Header.Compare(compareBlock.Header, sourceBlock as S7Block.S7Block))
            {
                sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendLine(sourceBlock.Header.CompareMessage);
                success = false;
            }

            if (sourceBlock.ParameterBlock.ParameterStream != null && sdb.ParameterBlock.ParameterStream != null && sourceBlock.ParameterBlock.ParameterStream.Length != sdb.ParameterBlock.ParameterStream.Length)
            {
                sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendFormat("Unterschiedliche Parameter Daten Länge ! {0} Bytes - {1} Bytes {2}",
                    sourceBlock.ParameterBlock.ParameterStream.Length, sdb.ParameterBlock.ParameterStream.Length, System.Environment.NewLine);
            }
            // A result of -1 from CompareByteArrays is treated as "different" and sets
            // IsParameterDataDifferent.
            if (GeneralFunctions.CompareByteArrays(sourceBlock.ParameterBlock.ParameterStream, sdb.ParameterBlock.ParameterStream) == -1)
            {
                sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendFormat("Unterschiedliche Parameter Daten! {0}", System.Environment.NewLine);
                sourceBlock.SdbCompareInformation.IsParameterDataDifferent = true;
                success = false;
                // The group-level drill-down runs only if the source block has parsed groups. It
                // adds detail messages but does not change success further.
                if (sourceBlock.ParameterBlock.ParameterGroups.Count > 0) CompareParameterGroups(sourceBlock, sdb);
            }

            // Component data is compared only when both streams exist; otherwise
            // IsComponentDataDifferent stays false.
            if (sourceBlock.ComponentBlock.ComponentInfoStream != null && sdb.ComponentBlock.ComponentInfoStream != null)
            {
                if (sourceBlock.ComponentBlock.ComponentInfoStream.Length != sdb.ComponentBlock.ComponentInfoStream.Length)
                {
                    sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendFormat("Unterschiedliche Baugruppen Daten Länge ! {0} Bytes - {1} Bytes {2}",
                        sourceBlock.ComponentBlock.ComponentInfoStream.Length, sdb.ComponentBlock.ComponentInfoStream.Length, System.Environment.NewLine);
                }
                if (GeneralFunctions.CompareByteArrays(sourceBlock.ComponentBlock.ComponentInfoStream, sdb.ComponentBlock.ComponentInfoStream) == -1)
                {
                    sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendFormat("Unterschiedliche Baugruppen Daten! {0}", System.Environment.NewLine);
                    sourceBlock.SdbCompareInformation.IsComponentDataDifferent = true;
                    success = false;
                }
            }

            // Both trail streams are used here without a null check, so both blocks must have a
            // TrailStream set.
            if (sourceBlock.TrailBlock.TrailStream.Length != sdb.TrailBlock.TrailStream.Length)
            {
                sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendFormat("Unterschiedliche Trail Daten Länge ! {0} Bytes - {1} Bytes {2}",
                    sourceBlock.TrailBlock.TrailStream.Length, sdb.TrailBlock.TrailStream.Length, System.Environment.NewLine);
            }
            if (GeneralFunctions.CompareByteArrays(sourceBlock.TrailBlock.TrailStream, sdb.TrailBlock.TrailStream) == -1)
            {
                sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendFormat("Unterschiedliche Trail Daten! {0}", System.Environment.NewLine);
                sourceBlock.SdbCompareInformation.IsTrailDataDifferent = true;
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Walks the groups of the compare block and looks each one up in the source block by
        /// identifier. Groups or parameters that exist only in the compare block produce an
        /// "unknown" message; groups that exist only in the source block are not reported.
        /// </summary>
        private static void CompareParameterGroups(IVPS7SystemDataBlock sourceBlock, IVPS7SystemDataBlock sdb)
        {
            foreach (var grp in sdb.ParameterBlock.ParameterGroups)
            {
                var thisGrp = sourceBlock[grp.GroupIdentifier];
                if (thisGrp == null)
                { sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendFormat("Unbekannte Parametergruppe: ID {0} {1}", grp.GroupIdentifier, System.Environment.NewLine); continue; }

                foreach (var param in grp.Parameters)
                {
                    var thisParam = thisGrp[param.Identifier];
                    if (thisParam == null)
                    {
                        sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendFormat("Unbekannter Parameter: Gruppe: {0} ID: {1} {2}", grp.GroupIdentifier,
                            param.Identifier, System.Environment.NewLine);
                    }
                    else
                    {
                        // Values are compared as strings after ToLower, so "0A" and "0a" count as
                        // equal.
                        if (thisParam.Value.ValueAsString.ToLower() != param.Value.ValueAsString.ToLower())
                        {
                            sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendFormat(
                                "Gruppe [{0}/{1}], Parameter [{2}/{3}] unterschiedlich : {4} -- {5} {6}",
                                thisGrp.GroupIdentifier, thisGrp.Caption, thisParam.Identifier, thisParam.Caption,
                                thisParam.Value.ValueAsString, param.Value.ValueAsString, System.Environment.NewLine);
                        }
                        // Sub-parameters are followed only when the compare-side parameter has a
                        // SubParameters collection.
                        if (param.SubParameters != null)
                        {
                            CompareSubParameters(sourceBlock, thisGrp, param, thisParam);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recursive descent through nested sub-parameters. Unlike the group level, a sub-parameter
        /// missing on the source side is skipped silently. The message reports the enclosing group
        /// together with the sub-parameter's own identifier and caption.
        /// </summary>
        private static void CompareSubParameters(IS7BinaryComparer sourceBlock, IVPS7ParameterGroup thisGrp, IVPS7Parameter param, IVPS7Parameter thisParam)
        {
            foreach (var subParam in param.SubParameters)
            {
                var thisSubParam = thisParam[subParam.Identifier];
                if (thisSubParam == null) continue;
                if (thisSubParam.Value.ValueAsString.ToLower() != subParam.Value.ValueAsString.ToLower())
                {
                    sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendFormat(
                        "Gruppe [{0}/{1}], Parameter [{2}/{3}] unterschiedlich : {4} -- {5} {6}",
                        thisGrp.GroupIdentifier, thisGrp.Caption, thisSubParam.Identifier, thisSubParam.Caption,
                        thisSubParam.Value.ValueAsString, subParam.Value.ValueAsString, System.Environment.NewLine);
                }

                if (subParam.SubParameters != null)
                {
                    CompareSubParameters(sourceBlock, thisGrp, subParam, thisSubParam);
                }
            }
        }
    }
}
