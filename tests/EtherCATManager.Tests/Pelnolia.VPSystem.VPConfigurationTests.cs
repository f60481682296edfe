namespace EtherCATManager.Tests
{
    using System.Linq;
    using System.Xml.Linq;

    using Pelnolia.VPSystem.VPConfiguration.Node;

    using Xunit;

    public class PelnoliaVPSystemVPConfigurationTests
    {
        /// <summary>
        /// Parses the text and fails the test at once if ExtractNode reports failure, so callers
        /// get a filled node or no node at all.
        /// </summary>
        private static VPConfigurationNodeBase Extract(string xml)
        {
            var node = new VPConfigurationNodeBase();
            Assert.True(node.ExtractNode(XDocument.Parse(xml)));
            return node;
        }

        [Fact]
        public void ExtractNode_MirrorsTheDocumentAsANodeTree()
        {
            var node = Extract("<VPS7KeyWords Version=\"1\"><Group Name=\"Blocks\"><KeyWord Name=\"BEGIN\"/></Group><KeyWord Name=\"END\"/></VPS7KeyWords>");

            Assert.Equal("VPS7KeyWords", node.Name);
            Assert.Equal("1", node.Attributes["Version"]);
            // Children keep document order, and the Group's KeyWord stays below the Group instead
            // of being lifted to the top level.
            Assert.Equal(new[] { "Group", "KeyWord" }, node.Nodes.Select(n => n.Name));
            Assert.Equal("BEGIN", node.Nodes[0].Nodes.Single().Attributes["Name"]);
        }

        [Fact]
        public void ExtractNode_WithoutDocumentOrRoot_LeavesTheNodeEmpty()
        {
            var node = new VPConfigurationNodeBase();
            // A null document and a document without a root both count as success, and the node
            // keeps its defaults.
            Assert.True(node.ExtractNode(null));
            Assert.True(node.ExtractNode(new XDocument()));
            Assert.Null(node.Name);
            Assert.Empty(node.Nodes);
        }

        [Fact]
        public void NodeLookups_SearchTheWholeTree_ByExactValue()
        {
            var keyWords = Extract("<VPS7KeyWords><Group Name=\"Blocks\"><KeyWord Name=\"BEGIN\"/></Group><KeyWord Name=\"END\"/></VPS7KeyWords>").Nodes;

            Assert.True(keyWords.Exists("Name", "END"));
            // BEGIN sits inside the Group, so the lookup has to descend past the top level.
            Assert.True(keyWords.Exists("Name", "BEGIN"));
            // Values match case-sensitively.
            Assert.False(keyWords.Exists("Name", "begin"));
            Assert.False(keyWords.Exists("Value", "END"));
            Assert.True(keyWords.Exists("KeyWord"));
            Assert.False(keyWords.Exists("Missing"));
            Assert.True(keyWords.Exists(keyWords[1]));
        }

        [Fact]
        public void ConnectionNodes_KeepCommandsThatAreNotEncrypted()
        {
            var node = new VPConfigurationConnectionNode();
            // The inner Connection's command is empty and must come back as an empty string.
            Assert.True(node.ExtractNode(XDocument.Parse("<Connections><Connection Name=\"Db\" command=\"SELECT 1\"><Connection command=\"\"/></Connection></Connections>")));

            var connection = node.Nodes.Single();
            Assert.IsType<VPConfigurationConnectionNode>(connection);
            Assert.Equal("SELECT 1", connection.Attributes["command"]);
            Assert.Equal("", connection.Nodes.Single().Attributes["command"]);
        }
    }
}
