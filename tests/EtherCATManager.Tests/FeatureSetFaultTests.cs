namespace EtherCATManager.Tests
{
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;

    using Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model;
    using Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model.Importer;

    using Xunit;

    public class FeatureSetFaultTests
    {
        [Fact]
        public void ProfibusFeature_WithoutParameterList_IsParsed()
        {
            // The FeatureSet Id equals the Feature's FeatureId below, which links the feature to
            // its activation commands.
            var templates = (FeatureSets) new XmlSerializer(typeof(FeatureSets)).Deserialize(new StringReader(
                "<FeatureSets><FeatureSet Id='2d82779d-0076-a804-1cbb-80ebcff3f394'>" +
                "<ActivationCommands><ActivateProfibus Name='DP' Mode='BusMaster'/></ActivationCommands></FeatureSet></FeatureSets>"));
            var description = (PlcFeatureConfiguration) new XmlSerializer(typeof(PlcFeatureConfiguration)).Deserialize(new StringReader(
                "<PlcFeatureConfiguration PlcOrderNumber='CPU-1'><Features>" +
                "<Feature Name='Profibus' FeatureId='2d82779d-0076-a804-1cbb-80ebcff3f394'/></Features></PlcFeatureConfiguration>"));

            // The description carries no parameter list; parsing must still succeed.
            var feature = VPFeatureSet.Parse(description.Features.Single(), templates, VPFeatureUiConfiguration.Parse(description));

            Assert.Equal("Profibus", feature.Name);
            // A missing list yields an empty parameter collection, not null.
            Assert.Empty(feature.Parameters);
        }
    }
}
