namespace EtherCATManager.Tests
{
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;

    using Xunit;

    public class CompatibilityFaultTests
    {
        [Fact]
        public void CompatibilityItem_ReadsItsTemplateNameFromTheNameAttribute()
        {
            // The item carries its template name only as the name attribute; the XML has no
            // templateName attribute.
            const string xml = "<hardwarCompatibilityDescription><version>"
                + "<compatibilityItem name=\"CpuTemplate\" category=\"cpu\" baseType=\"hardware\" />"
                + "</version></hardwarCompatibilityDescription>";

            var description = (hardwarCompatibilityDescription)new XmlSerializer(typeof(hardwarCompatibilityDescription)).Deserialize(new StringReader(xml));

            var item = description.Items.Single().compatibilityItem.Single();
            Assert.Equal("CpuTemplate", item.templateName);
            Assert.Equal("cpu", item.category);
        }
    }
}
