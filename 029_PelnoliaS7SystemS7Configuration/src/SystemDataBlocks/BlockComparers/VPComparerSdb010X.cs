/*
 * Extends the base system data block comparison for 010X blocks by comparing each S7100 section's
 * binary parameter data with the section at the same index in the other block. When two sections
 * differ, both are written to the compare message and the result becomes false. If the source
 * component at that index carries an XML parameter definition, the other block's section is
 * decoded through that definition. Each parameter whose text value differs is then reported and
 * marks the parameter data as different.
 */
using Pelnolia.S7System.S7Configuration.Implementations;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using System.Linq;
using System.Collections.ObjectModel;
using System;
using System.Xml.XPath;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockComparers
{
    internal static class VPComparerSdb010X
    {
        internal static bool Compare(VPS7SystemDataBlock010X sourceBlock, IVPS7SystemDataBlock compareBlock)
        {
            // The base comparison sets the starting result; the section checks below can only turn
            // it to false, never back to true.
            var res = VPBaseComparerSdb.Compare(sourceBlock, compareBlock);

            // When the other block is of a different type, only the base result counts and no
            // section flags are touched.
            if (compareBlock is VPS7SystemDataBlock010X)
            {
                var source = sourceBlock;
                var compare = compareBlock as VPS7SystemDataBlock010X;

                // Sections pair by index; a section missing from the compare block counts as an
                // empty one.
                sourceBlock.SdbCompareInformation.IsParameterBinaryDifferent = false;
                // The binary flag is reset before the loop so it reflects only this comparison;
                // the loop runs over the source count, so sections that exist only in the compare
                // block are never visited.
                for (int i = 0; i < source.S7100Sections.Count; i++)
                {
                    var sourceSection = source.S7100Sections[i];
                    var compareSection = i < compare.S7100Sections.Count ? compare.S7100Sections[i] : new VPS7100Section();

                    // Two null binaries are treated as equal and skipped; if only one side has
                    // data, the byte compare still runs with a null argument.
                    if (sourceSection.Binary != null || compareSection.Binary != null)
                    {
                        var compareVal = GeneralFunctions.CompareByteArrays(sourceSection.Binary, compareSection.Binary);
                        // Only a result of -1 counts as a difference; any other value leaves this
                        // section as matching.
                        if (compareVal == -1)
                        {
                            sourceBlock.SdbCompareInformation.IsParameterBinaryDifferent = true;
                            sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendFormat("Section {0} - unterschiedliche Parameter Daten {1}", i, System.Environment.NewLine);
                            sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendFormat("Source Section: {0}", System.Environment.NewLine);
                            sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendFormat("{0} {1}", sourceSection.ToExtendedString(), System.Environment.NewLine);
                            sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendFormat("Compare Section: {0}", System.Environment.NewLine);
                            sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendFormat("{0} {1}", compareSection.ToExtendedString(), System.Environment.NewLine);

                            // Any differing section makes the whole compare fail, whatever the
                            // base result was.
                            res = false;

                            // Components pair with sections by the same index; a section past the
                            // last component has none.
                            var item = sourceBlock.Components != null && i < sourceBlock.Components.Count ? sourceBlock.Components[i] as VPComponentIo : null;
                            if (item != null && item.ElemParameter != null)
                            {
                                var pc = item.ElemParameter.ParameterConfiguration as VPS7ParameterConfiguration;
                                // The groups are rebuilt from the definition's
                                // parametergroups/parametergroup elements, so the compare
                                // section's bytes are decoded into separate group objects while
                                // pc.ParameterGroups keeps the source values.
                                var xmlGroups = new Collection<IVPS7ParameterGroup>();
                                foreach (var xmlGroup in pc.Definition.XPathSelectElements("parametergroups/parametergroup"))
                                {
                                    var newParamGroup = new VPS7ParameterGroup(pc, xmlGroup);
                                    xmlGroups.Add(newParamGroup);
                                }

                                // Only the first group is decoded, starting at offset 0 of the
                                // compare section, and only that group is compared.
                                var paramGroup = xmlGroups[0] as VPS7ParameterGroup;
                                paramGroup.ParameterStartIndex = 0;
                                paramGroup.ExtractStream(compareSection.Binary, 0);
                                // Parameters are paired by position, and the loop runs over the
                                // source group's count, so the decoded group needs at least as
                                // many parameters.
                                for (int x = 0; x < pc.ParameterGroups[0].Parameters.Count(); x++)
                                {
                                    var soureParam = pc.ParameterGroups[0].Parameters.ElementAt(x);
                                    var compareParam = paramGroup.Parameters.ElementAt(x);

                                    // Values are compared as lower-case strings, so for example
                                    // 'FF' and 'ff' count as equal.
                                    if (soureParam.Value.ValueAsString.ToLower() != compareParam.Value.ValueAsString.ToLower())
                                    {
                                        // This method only ever sets the data flag to true; when
                                        // no parameter differs, the flag keeps the value the base
                                        // comparison gave it.
                                        sourceBlock.SdbCompareInformation.IsParameterDataDifferent = true;
                                        var caption = soureParam.Caption;
                                        // An empty caption falls back to the info text so the
                                        // message line still names the parameter.
                                        if (string.IsNullOrEmpty(caption))
                                            caption = soureParam.InfoText;

                                        sourceBlock.SdbCompareInformation.CompareMessageBuilder.AppendFormat("Parameter ['{0} - Param {1}'] unterschiedlich: {2} - {3} {4}",
                                            caption, soureParam.Identifier, soureParam.Value.ValueAsString.ToLower(), compareParam.Value.ValueAsString.ToLower(), System.Environment.NewLine);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return res;
        }
    }
}
