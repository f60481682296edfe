/*
 * Turns parameter dictionaries into binary data blocks by walking a block-layout XML document
 * loaded from an embedded resource of another assembly. CreateDataBlocks takes (block name,
 * dictionary) pairs and builds one parser per pair. That parser finds the VPDataSetBlock with that
 * name and matching BlockVersionLow, then CreateBinaryFromXml and ParseParameter recurse through
 * parameter lists, sub-blocks and conditional groups, appending bytes in document order. Numbers
 * are written big-endian by GetParameterAsBytes. BlockType and BlockLength go in as zero
 * placeholders and are patched once the block is complete. Each nested parser gathers errors in
 * its own ErrorList, and these are copied up to its caller.
 */
namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Serialization;
    using Pelnolia.VPSystem.VPFunctions;

    /// <summary>
    /// Parser to generate SDB data blocks with xml configuration and setted parameters
    /// </summary>
    public class VPSdbDataConfiguration
    {
        #region private vars

        /// <summary>
        /// Block layout, data type definitions and constants; an instance built with the default
        /// constructor leaves it null.
        /// </summary>
        private XmlDocument _doc;
        /// <summary>
        /// Parameter values looked up by XML attribute Name; the same dictionary object the caller
        /// passed in.
        /// </summary>
        private Dictionary<string, object> _parameters;

        #endregion private vars

        #region properties

        /// <summary>
        /// Gets or sets the error list.
        /// </summary>
        /// <value>
        /// The error list.
        /// </value>
        public List<string> ErrorList { get; set; }
        #endregion

        #region constructor

        /// <summary>
        /// Leaves the document and parameters unset; only CreateDataBlocks may be used on such an
        /// instance, since it builds its own parsers and gathers their errors in ErrorList.
        /// </summary>
        public VPSdbDataConfiguration()
        {
            this.ErrorList = new List<string>();
        }

        /// <summary>
        /// Loads the layout document and merges its constants into the given dictionary, so every
        /// parser made from a dictionary has its own copy of the document.
        /// </summary>
        public VPSdbDataConfiguration(Dictionary<string, object> parameters)
        {
            // Initialize parameterlist
            this.Initialize(parameters);
        }

        #region CreateXmlDocument

        /// <summary>
        /// Adds every DataSetConstsList entry into the caller's dictionary, so a constant replaces
        /// any entry of the same name.
        /// </summary>
        private void Initialize(Dictionary<string, object> parameters)
        {
            this.ErrorList = new List<string>();
            this._parameters = parameters;
            //Read xml into a new XLMDocument 
            Assembly assembly = Assembly.Load("Pelnolia.Fieldbus.Diagnostic.Data");
            this._doc = new XmlDocument();

            //Read the xml for the root group name
            Stream namespaceStream = assembly.GetManifestResourceStream("Pelnolia.Fieldbus.Diagnostic.Data.DataSetParser.VPDataSetConfiguration.xml");
            // If the resource is missing, _doc stays an XmlDocument with no DocumentElement, so
            // CreateFromXml and GetBlock give null and no block is produced.
            if (namespaceStream != null)
            {
                XmlTextReader reader = new XmlTextReader(namespaceStream);
                // With no resolver, Load does not fetch external DTDs or entities referenced by
                // the resource.
                reader.XmlResolver = null;
                this._doc.Load(reader);

                if (_doc != null && this._doc.DocumentElement != null && this._doc.DocumentElement.ChildNodes != null)
                {
                    // The constants list is found anywhere below the root, not only as a direct
                    // child.
                    XmlNode constsList = this._doc.DocumentElement.SelectSingleNode("descendant::DataSetConstsList");
                    if (constsList != null && constsList.ChildNodes != null)
                    {
                        foreach (XmlNode constEntry in constsList.ChildNodes)
                        {
                            // Add entry to parameterlist
                            if (constEntry.Attributes != null && constEntry.Attributes["Name"] != null && constEntry.Attributes["Value"] != null)
                            {
                                // The indexer overwrites, so with two constants of the same name
                                // the later one wins.
                                this._parameters[constEntry.Attributes["Name"].InnerText] = constEntry.Attributes["Value"].InnerText;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #endregion constructor

        #region public functions

        /// <summary>
        /// Each tuple is a block name plus its parameter dictionary; entries of any other type are
        /// skipped, and blocks that are not found are left out of the result, as are blocks whose
        /// parameters failed to convert, whose errors go to ErrorList.
        /// </summary>
        public List<VPPnDataBlock> CreateDataBlocks(List<Tuple<string, object>> parameters)
        {
            var dataBlocks = new List<VPPnDataBlock>();
            foreach (var set in parameters)
            {
                // The type check is exact, so a dictionary of any derived type is also skipped.
                if (set.Item2.GetType() == typeof(Dictionary<string, object>))
                {
                    // A fresh parser per pair keeps each block's parameters and errors apart from
                    // the others.
                    VPSdbDataConfiguration config = new VPSdbDataConfiguration((Dictionary<string, object>)set.Item2);
                    var dataBlock = config.CreateFromXml(set.Item1);
                    this.ErrorList.AddRange(config.ErrorList);
                    // A block that produced any error is dropped, even though it was built, and
                    // its errors are still reported above.
                    if (dataBlock != null && !config.ErrorList.Any())
                    {
                        dataBlocks.Add(dataBlock);
                    }
                }
            }
            return dataBlocks;
        }

        #endregion

        #region private functions

        /// <summary>
        /// Returns null when the document or the versioned block is missing. Otherwise the result
        /// holds the block's Index, its bytes and their count.
        /// </summary>
        private VPPnDataBlock CreateFromXml(string blockName)
        {
            if (this._doc != null && this._doc.DocumentElement != null && this._doc.DocumentElement.ChildNodes != null)
            {
                XmlNode block = this.GetBlock(blockName, false, true);

                if (block != null)
                {
                    var output = new VPPnDataBlock();
                    var index = block.Attributes?["Index"]?.InnerText;
                    if (!string.IsNullOrEmpty(index))
                    {
                        // The first two characters are skipped as a prefix, so "0x0010" gives
                        // Index 16. A missing attribute, or one of two characters or fewer, leaves
                        // Index at 0.
                        if (index.Length > 2)
                        {
                            output.Index = ushort.Parse(index.Substring(2), NumberStyles.HexNumber);
                        }
                    }
                    output.DataStream = this.CreateBinaryFromXml(block);
                    // The count is cast to ushort, so it wraps above 65535 bytes.
                    output.Length = (ushort)output.DataStream.Length;
                    return output;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds a VPDataSetBlock by name inside DataSetBlockList, or inside DataSetSubBlockList
        /// when subBlock is set. Only top-level blocks are looked up by version.
        /// </summary>
        private XmlNode GetBlock(string blockName, bool subBlock, bool useBlockVersionLow)
        {
            //Get the group list
            ushort? blockVersionLow;
            blockVersionLow = null;
            if (this._parameters.ContainsKey("BlockVersionLow"))
            {
                // The value must be a string; Convert.ToUInt16 with base 16 accepts a "0x" prefix,
                // so "0x01" gives 1.
                string blockVersionLowString = (string)this._parameters["BlockVersionLow"];
                if (!string.IsNullOrEmpty(blockVersionLowString))
                {
                    blockVersionLow = Convert.ToUInt16(blockVersionLowString, 16);
                }
            }

            string blockListName = "DataSetBlockList";
            if (subBlock)
            {
                blockListName = "DataSetSubBlockList";
            }

            XmlNode blockList = null;
            if (this._doc != null && this._doc.DocumentElement != null && this._doc.DocumentElement.ChildNodes != null)
            {
                // Only direct children of the root are checked, and the first list with that name
                // is used.
                foreach (XmlNode childNode in this._doc.DocumentElement.ChildNodes)
                {
                    if (childNode.Name == blockListName)
                    {
                        blockList = childNode;
                        break;
                    }
                }
            }

            if (blockList != null)
            {
                if (useBlockVersionLow)
                {
                    // The version is formatted as a decimal number, so "0x01" looks for
                    // BlockVersionLow="1". With no BlockVersionLow parameter it is formatted as an
                    // empty string, and only a block with an empty BlockVersionLow attribute
                    // matches.
                    return blockList.SelectSingleNode(string.Format("descendant::VPDataSetBlock[@Name=\"{0}\" and @BlockVersionLow=\"{1}\"]", blockName, blockVersionLow));
                }
                else
                {
                    // Without a version, the first block of that name in document order is taken.
                    return blockList.SelectSingleNode("descendant::VPDataSetBlock[@Name=\"" + blockName + "\"]");
                }
            }
            return null;
        }

        /// <summary>
        /// Walks the children of a block or parameter list and appends their bytes in order. Nested
        /// DataSetBlockParameterList nodes recurse, so padding inside them is measured against the
        /// nested buffer, not the whole block.
        /// </summary>
        private VPBinary CreateBinaryFromXml(XmlNode node)
        {
            var output = new VPBinary();
            int? blockLengthOffset;
            blockLengthOffset = null;

            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name == "DataSetBlockParameterList")
                {
                    var block = this.CreateBinaryFromXml(childNode);
                    if (block != null)
                    {
                        output.AppendBytes(block.Bytes);
                    }
                }
                else if (childNode.Name == "VPDataSetBlockParameter")
                {
                    if (childNode.Attributes?["Name"]?.InnerText == "BlockHeader")
                    {
                        // Records where the header starts, so the zero placeholders written for it
                        // can be patched after all bytes are known.
                        blockLengthOffset = output.Length;
                    }

                    if (childNode.Attributes?["Name"]?.InnerText == "Padding")
                    {
                        if (childNode.Attributes?["DataType"]?.InnerText == "DynamicPadding16")
                        {
                            // Pads with zero bytes to the next multiple of 2, or of 4 below. For
                            // example, 5 bytes followed by DynamicPadding32 gets three zeros,
                            // making 8.
                            while (output.Length % 2 != 0)
                            {
                                output.AppendZeroBytes(1);
                            }
                            continue;
                        }
                    }
                    if (childNode.Attributes?["Name"]?.InnerText == "Padding")
                    {
                        if (childNode.Attributes?["DataType"]?.InnerText == "DynamicPadding32")
                        {
                            while (output.Length % 4 != 0)
                            {
                                output.AppendZeroBytes(1);
                            }
                            continue;
                        }
                    }

                    VPBinary parameter = this.ParseParameter(childNode);
                    if (parameter != null)
                    {
                        output.AppendBytes(parameter.Bytes);
                    }
                }
            }

            // Add block length
            if (blockLengthOffset != null)
            {
                // Patching needs four bytes from the header offset on: two for the type and two
                // for the length.
                if (blockLengthOffset + 3 <= output.Bytes.Length - 1)
                {
                    // The length is the whole buffer minus four bytes, whatever the offset. A
                    // 20-byte buffer with the header at 0 gets 16, written big-endian as 0x00 0x10
                    // at offset 2.
                    var blockLength = (ushort)(output.Bytes.Length - 4);
                    byte[] blockLengthBytes = this.GetParameterAsBytes(blockLength, "Unsigned16", 0).Bytes;
                    if (blockLengthBytes.Length == 2)
                    {
                        blockLengthBytes.CopyTo(output.Bytes, blockLengthOffset.Value + 2);
                    }
                    // The type is read from the parent of the node being walked, so a header
                    // inside a parameter list takes the BlockType of its enclosing block.
                    var blockTypeString = node.ParentNode?.Attributes?["BlockType"]?.InnerText;
                    if (!string.IsNullOrEmpty(blockTypeString))
                    {
                        byte[] blockType = this.GetParameterAsBytes(blockTypeString , "Hex16", 0).Bytes;
                        if (blockType.Length == 2)
                        {
                            blockType.CopyTo(output.Bytes, blockLengthOffset.Value);
                        }
                    }
                }
            }
            return output;
        }

        /// <summary>
        /// Returns null when Name or DataType is missing or a condition fails. Otherwise it returns
        /// the bytes for one parameter, which may be empty when no value or rule applies.
        /// </summary>
        private VPBinary ParseParameter(XmlNode node)
        {
            VPBinary output = new VPBinary();
            string name = node.Attributes?["Name"]?.InnerText;
            string dataType = node.Attributes?["DataType"]?.InnerText;
            string conditionParam = node.Attributes?["ConditionParam"]?.InnerText;
            List<string> conditionValuesList = node.Attributes?["ConditionValues"]?.InnerText.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            if (name == null || dataType == null)
            {
                return null;
            }

            // Check for correct parameter Condition Value combination.
            if (!string.IsNullOrEmpty(conditionParam) && conditionValuesList != null && conditionValuesList.Any())
            {
                // The parameter is written only when a sibling named by ConditionParam, on this
                // level or an enclosing one, holds one of the semicolon-separated values.
                if (!this.ParameterValueCombination(node, conditionParam, conditionValuesList))
                {
                    return null;
                }
            }

            if (name == "BlockType" || name == "BlockLength")
            {
                // Placeholders that CreateBinaryFromXml overwrites once the block length is known.
                output.AppendZeroBytes(2);
            }
            else if (name == "Group" && dataType == "ConditionalGroup")
            {
                // A conditional group is laid out like a parameter list, using its own child
                // parameters.
                var block = this.CreateBinaryFromXml(node);
                if (block != null)
                {
                    output.AppendBytes(block.Bytes);
                }
            }
            else if (dataType == "Block" || dataType == "SubBlock")
            {
                bool subBlock = dataType == "SubBlock";

                //check parameterlist for block
                if (this._parameters.ContainsKey(name))
                {
                    List<Dictionary<string, object>> subBlockParameterList;
                    var count = node.Attributes?["Count"]?.InnerText;
                    if (!string.IsNullOrEmpty(count))
                    {
                        subBlockParameterList = (List<Dictionary<string, object>>)this._parameters[name];
                    }
                    else
                    {
                        subBlockParameterList = new List<Dictionary<string, object>>() { ((Dictionary<string, object>)this._parameters[name]) };
                    }

                    foreach (Dictionary<string, object> subBlockParameter in subBlockParameterList)
                    {
                        VPSdbDataConfiguration parser = new VPSdbDataConfiguration(subBlockParameter);
                        // Nested blocks are found by name alone; the version filter applies only
                        // to the top-level block.
                        XmlNode block = parser.GetBlock(name, subBlock, false);
                        var binary = parser.CreateBinaryFromXml(block);
                        this.ErrorList.AddRange(parser.ErrorList);
                        if (binary != null)
                        {
                            output.AppendBytes(binary.Bytes);
                        }
                    }
                }
                else
                {
                    // With no entry of its own, the nested block is filled from this parser's
                    // parameters.
                    XmlNode block = this.GetBlock(name, subBlock, false);
                    var binary = this.CreateBinaryFromXml(block);
                    if (binary != null)
                    {
                        output.AppendBytes(binary.Bytes);
                    }
                }
            }
            else if (dataType == "Octets")
            {
                // Octets are packed bit fields; see ReadOctets.
                output.AppendBytes(this.ReadOctets(name));
            }
            else if (this._parameters.ContainsKey(name))
            {
                object parameterObj = this._parameters[name];

                if (parameterObj != null)
                {
                    int length = 0;
                    if (node.Attributes?["Length"] != null)
                    {
                        // A missing or unparsable Length leaves 0, which for String means no fixed
                        // size.
                        int.TryParse(node.Attributes?["Length"].InnerText, out length);
                    }
                    output.AppendBytes(this.GetParameterAsBytes(parameterObj, dataType, length).Bytes);
                }
            }
            else if (node.ParentNode?.ChildNodes != null)
            {
                foreach (XmlNode parentChildNode in node.ParentNode?.ChildNodes)
                {
                    if (parentChildNode.Attributes?["LengthParameterName"] != null)
                    {
                        if (parentChildNode.Attributes?["LengthParameterName"]?.InnerText == name)
                        {
                            // The sibling is encoded first and its byte count is written. A String
                            // sibling "abc" with no Length gives 3.
                            output.AppendBytes(this.GetParameterAsBytes(this.ParseParameter(parentChildNode).Length, dataType, 0).Bytes);
                            break;
                        }
                    }
                    if (parentChildNode.Attributes?["Count"] != null)
                    {
                        if (parentChildNode.Attributes?["Count"]?.InnerText == name)
                        {
                            string parameterName = parentChildNode.Attributes?["Name"]?.InnerText;
                            if (parameterName != null && this._parameters.ContainsKey(parameterName))
                            {
                                List<Dictionary<string, object>> subBlockList = (List<Dictionary<string, object>>)this._parameters[parameterName];
                                // The count of dictionaries in the sibling's list is written, so a
                                // list of two sub-blocks gives 2 in this field's data type.
                                output.AppendBytes(this.GetParameterAsBytes(subBlockList.Count, dataType, 0).Bytes);
                                break;
                            }
                        }
                    }
                }

            }
            return output;
        }

        /// <summary>
        /// Read octets values from this.parameters dictionary and return byte array.
        /// </summary>
        private byte[] ReadOctets(string parameterName)
        {
            if (this._doc == null)
            {
                return null;
            }
            // The layout is the DataType entry of that name with DataType="Octets", and NumOctets
            // sets the result size.
            var octetsNode = this._doc?.SelectSingleNode("descendant::DataTypesList/DataType[@Name=\"" + parameterName + "\" and @DataType=\"Octets\"]");
            if (octetsNode == null)
            {
                return null;
            }
            int.TryParse(octetsNode.Attributes?["NumOctets"]?.InnerText, out int result);
            byte[] output = new byte[result];
            var binaryOutput = string.Empty;

            foreach (XmlNode childNode in octetsNode.ChildNodes)
            {
                var name = childNode.Attributes?["Name"]?.InnerText;
                // Each child is a bit field whose width comes from "min;max" or a single number.
                // "0;3" gives 4 bits and "5" gives 1. Fields are packed in child order, and only
                // the width is used, not where the range starts.
                List<string> numberRange = childNode.Attributes?["NumberRange"]?.InnerText.Split(new[] { ';' }).ToList();
                if (numberRange == null || !numberRange.Any() || numberRange.Count < 1 || numberRange.Count > 2)
                {
                    // A child with no range, or one with more than two parts, ends the whole read
                    // with null and logs no error.
                    return null;
                }

                // An unparsable bound is read as 0.
                byte.TryParse(numberRange.ElementAt(0), out byte rangeMin);
                byte rangeMax;
                if (numberRange.Count == 2)
                {
                    byte.TryParse(numberRange.ElementAt(1), out rangeMax);
                }
                else
                {
                    rangeMax = rangeMin;
                }
                byte numberBits = (byte)(rangeMax - rangeMin + 1);

                if (!string.IsNullOrEmpty(name))
                {
                    if (this._parameters.ContainsKey(name))
                    {
                        // The value is a hex string turned into binary and padded to the field
                        // width. Padding never truncates, so a value wider than its field makes
                        // the total length wrong.
                        string value = Convert.ToString(Convert.ToInt64((string)this._parameters[name], 16), 2);
                        // Each field is reversed so its low bit comes first. With the whole string
                        // reversed below, the first field ends up in the lowest bits.
                        binaryOutput += new string(value.PadLeft(numberBits, '0').Reverse().ToArray());
                    }
                }
            }
            var shuffledBinaryOutput = string.Empty;
            // Worked case: field A of bits 0–3 with value 0x5 and field B of bits 4–7 with value
            // 0x3 build "10101100", which reversed is "00110101", giving one byte of 0x35. With
            // more bytes, the first output byte holds the highest bits.
            for (int i = binaryOutput.Length - 1; i >= 0; i--)
            {
                shuffledBinaryOutput += binaryOutput.Substring(i, 1);
            }

            // A field with no parameter value adds no bits, so a missing value also ends here with
            // an error.
            if (shuffledBinaryOutput.Length != output.Length * 8)
            {
                this.ErrorList.Add("ReadOctets for " + parameterName + " failed.");
                return null;
            }

            for (var i = 0; i <= output.Length - 1; i++)
            {
                var byteValueString = shuffledBinaryOutput.Substring(i * 8, 8);
                output[i] = Convert.ToByte(byteValueString, 2);
            }
            return output;
        }

        /// <summary>
        /// Climbs from a parameter to each enclosing parameter list and looks there for a sibling
        /// named conditionParam whose value is in the list. Reaching the VPDataSetBlock, or any
        /// other kind of node, ends with false.
        /// </summary>
        private bool ParameterValueCombination(XmlNode node, string conditionParam, List<string> conditionValuesList)
        {
            // Check for correct parameter Condition Value combination.
            if (string.IsNullOrEmpty(conditionParam) || conditionValuesList == null || !conditionValuesList.Any())
            {
                return false;
            }
            if (node.Name == "VPDataSetBlock")
            {
                return false;
            }
            else if (node.Name == "VPDataSetBlockParameter")
            {
                return this.ParameterValueCombination(node.ParentNode, conditionParam, conditionValuesList);
            }
            else if (node.Name == "DataSetBlockParameterList")
            {
                foreach (var childNode in node.ChildNodes)
                {
                    if (((XmlNode)childNode).Attributes?["Name"]?.InnerText == conditionParam)
                    {
                        if (this._parameters.ContainsKey(conditionParam))
                        {
                            var paramValue = this._parameters[conditionParam];

                            if (paramValue != null)
                            {
                                // The comparison uses object equality, so only a string value can
                                // match. A value stored as the number 1 does not match "1".
                                if (conditionValuesList.Contains(paramValue))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }

                return this.ParameterValueCombination(node.ParentNode, conditionParam, conditionValuesList);
            }
            return false;
        }

        /// <summary>
        /// Conversion failures, such as a bad cast, an overflow or an unknown type, are logged to
        /// ErrorList and give an empty binary; CreateDataBlocks then leaves the shortened block out.
        /// </summary>
        private VPBinary GetParameterAsBytes(object parameterValue, string parameterDataType, int length)
        {
            VPBinary output = new VPBinary();
            try
            {
                byte[] result = new byte[] { };
                switch (parameterDataType)
                {
                    case "String":
                        result = this.ConvertStringToByte((string)parameterValue, (ushort)length);
                        break;
                    case "Signed8":
                        // Signed8 is written as one two's-complement byte.
                        result = new[] { unchecked((byte)Convert.ToSByte(parameterValue)) };
                        break;
                    case "Unsigned8":
                    case "NormalPadding8":
                        result = new[] { Convert.ToByte(parameterValue) };
                        break;
                    case "Signed16":
                        // Convert.ToInt16 and the wider conversions accept any convertible value
                        // in range. A value out of range throws OverflowException, which is caught
                        // below.
                        result = this.SetCorrectEndian(BitConverter.GetBytes(Convert.ToInt16(parameterValue)));
                        break;
                    case "Unsigned16":
                    case "NormalPadding16":
                        // The value is converted, so for example an int within range is accepted
                        // as Unsigned16.
                        result = this.SetCorrectEndian(BitConverter.GetBytes(Convert.ToUInt16(parameterValue)));
                        break;
                    case "Signed32":
                        result = this.SetCorrectEndian(BitConverter.GetBytes(Convert.ToInt32(parameterValue)));
                        break;
                    case "Unsigned32":
                        result = this.SetCorrectEndian(BitConverter.GetBytes(Convert.ToUInt32(parameterValue)));
                        break;
                    case "Signed64":
                        result = this.SetCorrectEndian(BitConverter.GetBytes(Convert.ToInt64(parameterValue)));
                        break;
                    case "Unsigned64":
                        result = this.SetCorrectEndian(BitConverter.GetBytes((ulong)parameterValue));
                        break;
                    case "Hex8":
                    case "Hex16":
                    case "Hex32":
                    case "Hex64":
                        // Hex values skip their first two characters as a prefix, so Hex16
                        // "0x1234" gives the bytes 0x12 0x34. An empty string writes nothing and
                        // raises no error.
                        string hex = (string)parameterValue;
                        if (!string.IsNullOrEmpty(hex))
                        {
                            if (parameterDataType == "Hex8")
                            {
                                result = new[] { byte.Parse(hex.Substring(2), NumberStyles.HexNumber) };
                            }
                            else if (parameterDataType == "Hex16")
                            {
                                result = this.SetCorrectEndian(BitConverter.GetBytes(ushort.Parse(hex.Substring(2), NumberStyles.HexNumber)));
                            }
                            else if (parameterDataType == "Hex32")
                            {
                                result = this.SetCorrectEndian(BitConverter.GetBytes(uint.Parse(hex.Substring(2), NumberStyles.HexNumber)));
                            }
                            else if (parameterDataType == "Hex64")
                            {
                                result = this.SetCorrectEndian(BitConverter.GetBytes(ulong.Parse(hex.Substring(2), NumberStyles.HexNumber)));
                            }
                        }
                        else
                        {
                            result = new byte[0];
                        }
                        break;
                    case "Uuid":
                        // Guid.ToByteArray stores its first three fields little-endian, and these
                        // bytes are not passed through SetCorrectEndian.
                        result = ((Guid)parameterValue).ToByteArray();
                        break;
                    default:
                        throw new Exception(string.Format("Conversion to byte[]: Unknown source data type. (parameterValue:'{0}';parameterDataType:'{1}')", parameterValue, parameterDataType));
                }
                output.AppendBytes(result);
            }
            catch (Exception ex)
            {
                this.ErrorList.Add(ex.Message);
            }
            return output;
        }

        /// <summary>
        /// BitConverter returns host byte order, so on little-endian hosts the bytes are reversed
        /// and the result is always big-endian. Unsigned16 16 gives 0x10 0x00, reversed to 0x00
        /// 0x10.
        /// </summary>
        private byte[] SetCorrectEndian(byte[] value)
        {
            if (BitConverter.IsLittleEndian)
            {
                return value.Reverse().ToArray();
            }

            return value;
        }

        private byte[] ConvertStringToByte(string hexValue, ushort length)
        {
            if (length == 0)
            {
                // Length 0 gives exactly one ASCII byte per character. Characters outside ASCII
                // become '?'.
                return System.Text.Encoding.ASCII.GetBytes(hexValue);
            }
            var output = new byte[length];
            // With a fixed length, shorter text is followed by zero bytes. Text longer than the
            // buffer throws ArgumentException, which GetParameterAsBytes logs as an error.
            System.Text.Encoding.ASCII.GetBytes(hexValue, 0, hexValue.Length, output, 0);
            return output;
        }

        #endregion
    }
}
