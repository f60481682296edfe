using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.Implementations;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.SubBlocks;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.Data;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Xunit;

namespace EtherCATManager.Tests
{
    // Save on close writes the EtherCAT master blocks 7001 and 7003. A system data block's
    // constructor needs WPF (its item UI), which does not load under Mono, and the sub-blocks and
    // readers are internal: the test builds them by reflection, lays out the parameter stream in
    // the creators' order (extension header, [7001: total length,] sub-blocks) and reads it with
    // the blocks' readers (VPInformationSdb7001/7003), which walk the stream by the written lengths.
    public class SaveOnCloseTests
    {
        private const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

        private static byte[] SubBlock(string name, string property, object value)
        {
            var type = typeof(VPS7SdbEthercatExtensionHeader).Assembly.GetType(typeof(VPS7SdbEthercatExtensionHeader).Namespace + "." + name);
            var subBlock = (VPS7SystemDataSubBlock)Activator.CreateInstance(type, true);
            type.GetProperty(property).SetValue(subBlock, value);
            return subBlock.CreateBinary();
        }

        private static string[] Read<TSdb>(byte[] parameterStream) where TSdb : VPS7SystemDataBlock
        {
            var sdb = (TSdb)FormatterServices.GetUninitializedObject(typeof(TSdb));
            var blockType = typeof(IVPSDBParameterBlock).Assembly.GetType(typeof(IVPSDBParameterBlock).Namespace + ".VPSDBParameterBlock");
            sdb.ParameterBlock = (IVPSDBParameterBlock)Activator.CreateInstance(blockType, new object[] { sdb });
            sdb.ParameterBlock.ParameterStream = parameterStream;
            var reader = typeof(TSdb).Assembly.GetType("Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.BlockInformations.VPInformationSdb" + typeof(TSdb).Name.Substring(19));
            var text = (string)reader.GetMethod("CreateParameterInfo", All).Invoke(null, new object[] { sdb, string.Empty });
            return text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
        }

        [Fact]
        public void Sdb7001SubBlocksAreReadBackAtTheirWrittenPlaces()
        {
            var stream = new VPS7SdbEthercatExtensionHeader().CreateBinary(null).Concat(new byte[4])
                .Concat(SubBlock("VPS7Sdb7001SubBlock01", "EniFileLenght", 1234))
                .Concat(SubBlock("VPS7Sdb7001SubBlock02", "BusCycleTime", 1000))
                .Concat(SubBlock("VPS7Sdb7001SubBlock03", "BusCycleTime", 1000)).ToArray();

            var lines = Read<VPS7SystemDataBlock7001>(stream);

            Assert.Contains("Eni-File Länge: 1234", lines);
            Assert.Contains("File Name: eni.xml", lines);
            var application = Array.IndexOf(lines, "EtherCAT Applikation Block");
            Assert.Equal("Block-ID: 3", lines[application + 1]);
            Assert.Equal("Block-Länge: 34", lines[application + 2]);
        }

        [Fact]
        public void Sdb7003PackedDataStartsAtTheWrittenOffset()
        {
            var packed = new byte[] { 0xFD, 0x37, 0x7A };
            var stream = new VPS7SdbEthercatExtensionHeader().CreateBinary(null)
                .Concat(SubBlock("VPS7Sdb7003SubBlock01", "UncompressedEniDataLength", 500))
                .Concat(SubBlock("VPS7Sdb7003SubBlock02", "EniData", packed)).ToArray();

            var lines = Read<VPS7SystemDataBlock7003>(stream);

            Assert.Contains("Nutzdatenlänge entpackt: 500", lines);
            Assert.Contains("Offset Nutzdaten: 54", lines);
            Assert.Contains("Enidaten Länge: 3", lines);
            Assert.Equal(packed, stream.Skip(54).ToArray());
        }
    
        [Fact]
        public void BlockReadFindsTheStandardDefinitionOfItsNumberInTheShippedTemplates()
        {
            // Every SDB read (VPBaseParserSdb) asks for the definition of its block number; the
            // start reads SDB 1 for the CPU type. A block the templates do not define gets none.
            var sdb1 = (System.Xml.Linq.XElement)VPCpuParameterFactory.LoadCpuStandardParameterDefinition(null, 1);

            Assert.Equal("1", sdb1.Element("definition").Attribute("number").Value);
            Assert.Null(VPCpuParameterFactory.LoadCpuStandardParameterDefinition(null, 3100));
        }
    }
}
