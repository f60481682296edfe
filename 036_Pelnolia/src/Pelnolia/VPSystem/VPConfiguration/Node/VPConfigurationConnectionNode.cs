/*
 * Builds a tree of connection nodes from XML elements, decrypting any non-empty "command"
 * attribute before storing it. ExtractSubNode overrides the base walk so every nested element
 * becomes a VPConfigurationConnectionNode, and DecryptValue falls back to the raw text whenever
 * decryption throws.
 */
using System;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPCryptography;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;

namespace Pelnolia.VPSystem.VPConfiguration.Node
{
    public class VPConfigurationConnectionNode : VPConfigurationNodeBase
    {
       public VPConfigurationConnectionNode()
        {
      
        }

        /// <summary>
        /// Returns the input unchanged when it is null or empty, or when Decrypt throws; otherwise
        /// it returns the decrypted text, so callers always get a string back.
        /// </summary>
        internal static string DecryptValue(string val)
        {
            var command = val;
            try
            {
                if (!string.IsNullOrEmpty(val))
                {
                    var crypto = new VPCryptoWorks { PublicKey = "stc" };
                    var decrypted = crypto.Decrypt(val);
                    command = decrypted;
                }
            }
            catch (Exception)
            {
                command = val;
            }
            return command;
        }

        protected override void ExtractSubNode(IVPConfigurationNode source, XContainer node)
        {
            var elements = node.Elements();

            //extract sub nodes
            foreach (var element in elements)
            {
                var innerNode = new VPConfigurationConnectionNode { Name = element.Name.LocalName, XData = element };
                //attributes
                var attributes = element.Attributes();

                foreach (var attribute in attributes)
                {
                    var value = attribute.Value;
                   // Only attributes whose local name is exactly "command" are decrypted; every
                   // other attribute value is stored as read.
                   if(object.Equals(attribute.Name.LocalName, "command"))
                       if (!string.IsNullOrEmpty(value))
                       value = DecryptValue(value);

                    innerNode.Attributes.Add(attribute.Name.LocalName, value);
                 
                }

                // Children are built depth-first and attached to their parent only after their own
                // subtree is filled.
                ExtractSubNode(innerNode, element);
                source.Nodes.Add(innerNode);
            }

        }
    }
}
