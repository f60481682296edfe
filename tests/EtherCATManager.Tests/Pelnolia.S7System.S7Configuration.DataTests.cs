namespace EtherCATManager.Tests
{
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using System.Xml.Serialization;

    using Pelnolia.S7System.S7Configuration.Data;
    using Pelnolia.S7System.S7Configuration.Data.FeatureSet;
    using Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model;
    using Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model.Importer;

    using Xunit;

    public class PelnoliaS7SystemS7ConfigurationDataTests
    {
        /// <summary>
        /// OBs 1, 40, 41 and 80 are defined. Class A switches off 41 and 80 and lists 99, which has
        /// no definition.
        /// </summary>
        private const string ObTemplate =
            "<cpuObParameters><obDefinitions><Obs><ob id='1' name='OB1' info='cycle'/><ob id='40'/><ob id='41'/><ob id='80'/></Obs></obDefinitions>" +
            "<obParameters paramClass='A'><Obs><ob id='41' supported='false'/><ob id='80' supported='false'/><ob id='99' supported='true'/></Obs></obParameters></cpuObParameters>";

        [Fact]
        public void ObParameters_CatalogueObsAreSupportedUnlessTheClassSwitchesThemOff()
        {
            // XDefinition is the obParameters element. The definitions are reached through its
            // parent, so the element must stay inside the document.
            var parameters = new VPCpuObParameters { XDefinition = XDocument.Parse(ObTemplate).Root.Element("obParameters") };

            // OB 99 is supported by the class but is not in the catalogue, so the result is only 1
            // and 40.
            Assert.Equal(new[] { 1, 40 }, parameters.SupportedObs);
            Assert.Equal(new[] { 40 }, parameters.HwAlarmingInterrupts);
            // Info comes from the obDefinitions entry, not from the class entry.
            Assert.Equal("cycle", parameters.ObParameters.First().Info);
        }

        [Fact]
        public void ObParameters_DefinitionWithoutParent_GivesNoObs()
        {
            // A lone element has no parent holding obDefinitions, so the result is empty rather
            // than an exception.
            var parameters = new VPCpuObParameters { XDefinition = new XElement("obParameters") };

            Assert.Empty(parameters.ObParameters);
        }

        [Fact]
        public void TechnicalParameters_ReadTheDefinitionAndGiveZeroForMissingValues()
        {
            var parameters = new VPCpuTechnicalParameters
            {
                XDefinition = XElement.Parse("<cpuParameters><parameters><parameter name='maxRAM' value='65536'/><parameter name='numberS7Timer'/></parameters></cpuParameters>")
            };

            // Values are looked up by parameter name. A missing value attribute, a missing
            // parameter or a missing XDefinition each give 0.
            Assert.Equal(65536u, parameters.MaxRam);
            Assert.Equal(0u, parameters.NumberS7Timer);
            Assert.Equal(0u, parameters.MaxCountOBs);
            Assert.Equal(0u, new VPCpuTechnicalParameters().MaxRam);
        }

        [Fact]
        public void FeatureSet_JoinsTheDescribedFeatureWithItsTemplateAndDependencies()
        {
            // Templates are keyed by Id and matched to features through FeatureId and Dependency
            // FeatureId.
            var templates = (FeatureSets) new XmlSerializer(typeof(FeatureSets)).Deserialize(new StringReader(
                "<FeatureSets><FeatureSet Id='0d82779d-0076-a804-1cbb-80ebcff3f394'><Info ActivationWarning='7'/>" +
                "<ActivationCommands><ActivateMotionControlSystem Name='mc'/></ActivationCommands></FeatureSet>" +
                "<FeatureSet Id='1d82779d-0076-a804-1cbb-80ebcff3f394'><ActivationCommands><ActivateMotionControlAxes CountAxis='4'/></ActivationCommands></FeatureSet></FeatureSets>"));
            var description = (PlcFeatureConfiguration) new XmlSerializer(typeof(PlcFeatureConfiguration)).Deserialize(new StringReader(
                "<PlcFeatureConfiguration PlcOrderNumber='CPU-1'><Groups><Group Type='SelectOne' GroupId='G'/></Groups>" +
                "<Features><Feature Name='Axes' FeatureId='1d82779d-0076-a804-1cbb-80ebcff3f394' GroupId='G'>" +
                "<Dependencies><Dependency Name='Motion' FeatureId='0d82779d-0076-a804-1cbb-80ebcff3f394'/></Dependencies>" +
                "<Parameters><Parameter Name='count' Value='4'/></Parameters></Feature></Features></PlcFeatureConfiguration>"));

            var feature = VPFeatureSet.Parse(description.Features.Single(), templates, VPFeatureUiConfiguration.Parse(description));

            Assert.Equal(EVPGroupType.SelectOne, feature.Group.Type);
            // Parameter values keep their string form.
            Assert.Equal("4", feature.Parameters["count"]);
            // The Axes template has no Info element, so Info stays null. The Motion dependency
            // takes its Info, ActivationWarning 7, from its own template.
            Assert.Null(feature.Info);
            var dependency = feature.Dependencies.Single();
            Assert.Equal("Motion", dependency.Name);
            Assert.Equal(7, dependency.Info.ActivationWarning);
        }
    }
}
