/*
 * Turns the source text of a graphical network into symbol usages. AnalyzeSourceCodeInternal
 * builds a diagram from the text and walks each Box in it. For each box it collects usages from
 * the display name (only for two group types), the caption and the preset value, then from the
 * captions of its input and output connectors. FindUsages resolves a single operand text through
 * the base class's AnalyzeOperand and wraps each result in a VPUsageGraphical. The caller then
 * stamps the access type and the box or connector position onto that usage. All methods are
 * iterators, so the diagram is only built once the result is enumerated.
 */
namespace Pelnolia.S7System.Consistency.CodeAnalyzer
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    using Interfaces;

    using Pelnolia.VPSystem.VPTypes.Enumeration;

    using Enumeration;

    using S7Code.Graphical;

    using S7Code.Graphical.Implementation;

    using S7Variable;

    /// <summary>
    ///     Represents the code analyzer for a graphical block.
    /// </summary>
    public class VPCodeAnalyzerGraphical : VPCodeAnalyzerBase
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="VPCodeAnalyzerGraphical" /> class.
        /// </summary>
        /// <param name="s7Code">
        ///     The S7 Code source of the network.
        /// </param>
        /// <param name="symbolicCache">
        ///     The symbolic cache
        /// </param>
        public VPCodeAnalyzerGraphical(IVPS7Code s7Code, IVPSymbolicCache symbolicCache)
            : base(s7Code, symbolicCache)
        {
        }

        #region Public and Private Methods

        /// <summary>
        ///     Analyzes the source code.
        /// </summary>
        /// <param name="sourceCode">
        ///     The source code of the network.
        /// </param>
        /// <returns>
        ///     The usages in the network.
        /// </returns>
        protected override IEnumerable<IVPUsage> AnalyzeSourceCodeInternal(string sourceCode)
        {
            var diagram = VPGraphicalDiagramCreator.CreateGraphicalDiagramFromTemplate(sourceCode);
            // A diagram without an item list yields an empty sequence.
            if (diagram.Items != null)
            {
                // OfType skips every item that is not a Box.
                foreach (var subItem in diagram.Items.OfType<Box>())
                {
                    // Only start and compare groups have their display name scanned. These usages
                    // get a position but no access type here, so they keep whatever FindUsages
                    // set.
                    if (subItem.GroupType == GroupTypeEnum.StartSine
                        || subItem.GroupType == GroupTypeEnum.CompareSine)
                    {
                        foreach (var usage in FindUsages(subItem.DisplayName))
                        {
                            usage.CodePosition = subItem.Id;
                            usage.CodePositionDetail = EVPGraphicalCodePosition.DisplayName;
                            yield return usage;
                        }
                    }

                    foreach (var usage in FindUsages(subItem.Caption))
                    {
                        // A box with no outgoing connectors (null or empty) counts as writing its
                        // caption operand. One with at least one outgoing connector counts as
                        // reading it. For example, a box with two out connectors gives Read.
                        usage.ValueAccessType = subItem.ConnectorsOut == null || !subItem.ConnectorsOut.Any() ? EVPAssignmentType.Write : EVPAssignmentType.Read;
                        usage.CodePosition = subItem.Id;
                        usage.CodePositionDetail = EVPGraphicalCodePosition.Caption;
                        yield return usage;
                    }

                    foreach (var usage in FindUsages(subItem.PresetValue))
                    {
                        // The preset value is always recorded as a read, whatever the box type.
                        usage.ValueAccessType = EVPAssignmentType.Read;
                        usage.CodePosition = subItem.Id;
                        usage.CodePositionDetail = EVPGraphicalCodePosition.PresetValue;
                        yield return usage;
                    }

                    //FUP Operationals
                    foreach (var usage in FindSymbolUsageForConnectors(subItem))
                    {
                        // Connector usages already carry the connector id and detail, so they are
                        // passed through unchanged rather than being stamped with the box id.
                        yield return usage;
                    }
                }
            }
        }

        /// <summary>
        ///     Finds the symbol usage for connectors.
        /// </summary>
        /// <param name="box">
        ///     The Box.
        /// </param>
        /// <returns>
        ///     The <see cref="IVPUsageGraphical" />.
        /// </returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private IEnumerable<IVPUsageGraphical> FindSymbolUsageForConnectors(Box box)
        {
            // Input connectors are visited before output connectors, and a null array on either
            // side is skipped. Each entry holds its own array of connectors.
            if (box.ConnectorsIn != null)
            {
                foreach (var connectorIn in box.ConnectorsIn)
                {
                    foreach (var usage in FindSymbolUsagesForConnector(connectorIn.Connector))
                    {
                        yield return usage;
                    }
                }
            }

            if (box.ConnectorsOut != null)
            {
                foreach (var connectorOut in box.ConnectorsOut)
                {
                    foreach (var usage in FindSymbolUsagesForConnector(connectorOut.Connector))
                    {
                        yield return usage;
                    }
                }
            }
        }

        /// <summary>
        ///     Finds the symbol usage for connector.
        /// </summary>
        /// <param name="connectors">
        ///     The connectors
        /// </param>
        /// <returns>
        ///     The <see cref="IVPUsageGraphical" />.
        /// </returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private IEnumerable<IVPUsageGraphical> FindSymbolUsagesForConnector(Connector[] connectors)
        {
            foreach (var connector in connectors)
            {
                foreach (var usage in FindUsages(connector.Caption))
                {
                    var accessType = EVPAssignmentType.None;
                    // The access type comes only from the connector type. For example, WordIn0
                    // gives Read, WordIn1 gives Write and BinaryInOut gives ReadWrite. Any type
                    // not listed leaves None.
                    switch (connector.ConnectorType)
                    {
                        case ConnectorTypeEnum.BinaryIn0:
                        case ConnectorTypeEnum.DwordIn0:
                        case ConnectorTypeEnum.WordIn0:
                            accessType = EVPAssignmentType.Read;
                            break;
                        case ConnectorTypeEnum.BinaryIn1:
                        case ConnectorTypeEnum.DwordIn1:
                        case ConnectorTypeEnum.WordIn1:
                            accessType = EVPAssignmentType.Write;
                            break;
                        case ConnectorTypeEnum.BinaryInOut:
                            accessType = EVPAssignmentType.ReadWrite;
                            break;
                    }

                    usage.ValueAccessType = accessType;
                    // The position is the connector's own id, not the id of the box that owns it.
                    usage.CodePosition = connector.ConnectorId;
                    usage.CodePositionDetail = EVPGraphicalCodePosition.Connector;
                    yield return usage;
                }
            }
        }

        /// <summary>
        ///     Finds the usages for the operand and create a usage each.
        /// </summary>
        /// <param name="value">
        ///     The operand.
        /// </param>
        /// <returns>
        ///     The <see cref="IVPUsage" />.
        /// </returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private IEnumerable<IVPUsageGraphical> FindUsages(string value)
        {
            // Null, whitespace and "???" produce no usages, and "..." ends the sequence at once.
            if (!value.IsNullOrWhitespace() && !(value == "???"))
            {
                if (value == "...")
                {
                    yield break;
                }

                var wasPeriphery = false;
                // When CheckForPeriphery returns a value, the first character is stripped before
                // analysis. The flag makes the result re-add "P" to the operand and the absolute
                // address and add the periphery suffix to the symbol.
                if (CheckForPeriphery(value) != null)
                {
                    value = value.Remove(0, 1);
                    wasPeriphery = true;
                }

                // A null result means the operand has no match in the symbolic cache and is
                // handled by the else branch.
                foreach (var source in AnalyzeOperand(value, false))
                {
                    if (source != null)
                    {
                        //perform check if it is periphery operand and adjust it if neccessary
                        //the periphery operand can occurr if a periphery operand is provided without ':P' suffix
                        //in this case the S7 SimaticManager compiles this operand with ':P' suffix but the analyzer has already found an absolute operand

                        var s7Variable = source.Source as VPS7VariableBase;
                        // usage holds the text passed to GetOperandType. It starts as the analysed
                        // operand and is replaced by the suffixed symbol in the periphery-prefix
                        // case.
                        var usage = value;
                        var absoluteOperand = source.Absolute;
                        var symbol = source.SymbolName;
                        // Only input/output absolutes are rewritten here. The reported Operand
                        // becomes the "P"-prefixed absolute, while usage keeps the ":P" text for
                        // type detection.
                        if (usage.EndsWith(":P"))
                        {
                            if (VPPeripheryHelper.IsAbsoluteInputOutputOperand(absoluteOperand))
                            {
                                absoluteOperand = "P" + absoluteOperand;
                                value = absoluteOperand;
                                symbol = VPPeripheryHelper.AddPeripherySuffix(symbol);
                            }
                        }

                        // This restores the stripped prefix, so both operand and absolute address
                        // again start with "P" and the symbol carries the periphery suffix.
                        if (wasPeriphery)
                        {
                            symbol = VPPeripheryHelper.AddPeripherySuffix(symbol);
                            usage = symbol;
                            value = "P" + value;
                            absoluteOperand = "P" + absoluteOperand;
                        }

                        // The type is derived from the text, with the resolved variable passed
                        // along. In the prefix case that text is the suffixed symbol rather than
                        // the raw operand.
                        var type = GetOperandType(usage, s7Variable);
                        // Network is taken from the network of the code being analysed, and
                        // SymbolId and Symbol come from the cache result.
                        yield return new VPUsageGraphical { Operand = value, Network = S7Code.Network.Number, SymbolId = source.SymbolId, Symbol = symbol, AbsoluteAddress = absoluteOperand, Operandtype = type };
                    }
                    else 
                    {
                        // Without a symbol, the operand type is guessed from the raw text. An
                        // UnKnown result drops the operand entirely.
                        var type = AnalyseOperandWhichHasNoSymbolicCorrespondence(value);
                        if (type != EVPS7VariableOperandType.UnKnown)
                        {
                            // An unmatched operand is reported with an empty Guid and empty
                            // symbol, using the operand text itself as the absolute address.
                            yield return new VPUsageGraphical { Operand = value, Network = S7Code.Network.Number, SymbolId = System.Guid.Empty, Symbol = string.Empty, AbsoluteAddress = value, Operandtype = type };
                        }
                    }
                }
            }
        }

        #endregion
    }
}
