/*
 * Tests for the VP management layer, each building its own objects. The checks cover: values that
 * convert to binary and back unchanged, a settings list that replaces a container by identifier,
 * the singleton helper refusing a type that has only a public constructor, and the XML serializer
 * writing an uncompressed file. Only the serializer test touches the disk, in a new temporary
 * directory that it deletes afterwards.
 */
namespace EtherCATManager.Tests
{
    using System;
    using System.IO;
    using System.Xml.Linq;

    using Pelnolia.VPSystem.VPException;
    using Pelnolia.VPSystem.VPManagement;
    using Pelnolia.VPSystem.VPManagement.Datamanagement.Serialize;
    using Pelnolia.VPSystem.VPManagement.SettingsManagement;
    using Pelnolia.VPSystem.VPObjects.VPData.Values;

    using Xunit;

    using ValueType = Pelnolia.VPSystem.VPManagement.VPDataConvertFunction.EVPValueType;

    public class VPManagementFaultTests
    {
        [Fact]
        public void StoredValues_ReadBackAsWritten()
        {
            // The factory stores a negative signed byte, and the value must come back as -5, so
            // the sign has to survive the binary form.
            var int8 = VPContentValueFactory.Instance.CreateContentValue((sbyte)-5, ValueType.INT8);
            Assert.Equal((sbyte)-5, VPDataConvertFunction.ConvertTo(ValueType.INT8, int8.ConvertToBinary().ToArray()));

            // Here the binary comes from parsing text rather than from a content value.
            Assert.Equal(-1.5, VPDataConvertFunction.ConvertTo(ValueType.DOUBLE, VPDataConvertFunction.ConvertStringToBinary(ValueType.DOUBLE, "-1.5").ToArray()));

            // BIT parsing must accept both the word form in any case ("False", "true") and the
            // digit form ("0").
            Assert.Equal(false, VPDataConvertFunction.ConvertTo(ValueType.BIT, VPDataConvertFunction.ConvertStringToBinary(ValueType.BIT, "False").ToArray()));
            Assert.Equal(false, VPDataConvertFunction.ConvertTo(ValueType.BIT, VPDataConvertFunction.ConvertStringToBinary(ValueType.BIT, "0").ToArray()));
            Assert.Equal(true, VPDataConvertFunction.ConvertTo(ValueType.BIT, VPDataConvertFunction.ConvertStringToBinary(ValueType.BIT, "true").ToArray()));
        }

        [Fact]
        public void SetByIdentifier_ReplacesTheStoredContainer_AndKeepsTheOtherNodes()
        {
            var id = Guid.NewGuid();
            var property = new VPSetting { Name = "Width" };
            var settings = new VPApplicationViewPropertiesSettings();
            settings.Settings.Add(property);
            // The container sits after a plain setting, so the test can check that position is
            // kept.
            settings.Settings.Add(new VPViewContainerSettings { ViewContainerIdentifier = id });

            var update = new VPViewContainerSettings { ViewContainerIdentifier = id };
            settings.SetByIdentifier(update);

            // The update is a different instance with the same identifier: it must take the old
            // container's place, and the list stays at two entries in the same order.
            Assert.Equal(new VPSettingNodeBase[] { property, update }, settings.Settings);
        }

        [Fact]
        public void Singleton_OfATypeWithOnlyAPublicConstructor_RaisesTheSingletonException()
        {
            // object has a public parameterless constructor, and the test expects this to be
            // refused with the exception.
            var error = Assert.Throws<VPSingletonException>(() => VPSingleton<object>.Instance);

            // The message must name the type's short name in single quotes.
            Assert.Contains("'Object'", error.Message);
        }

        [Fact]
        public void XmlSerializer_WritesTheGivenSourceWhenNotCompressing()
        {
            // The "N" Guid gives a fresh directory that does not yet exist, so the test passes
            // only if WriteToFile creates it.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "item.xml");
            try
            {
                new VPDataObjectXmlSerializer(file).WriteToFile(new XElement("item", "5"), false);

                Assert.Equal("5", XElement.Load(file).Value);
            }
            finally
            {
                // Deleting recursively also removes the file written inside the directory.
                Directory.Delete(Path.GetDirectoryName(file), true);
            }
        }
    }
}
