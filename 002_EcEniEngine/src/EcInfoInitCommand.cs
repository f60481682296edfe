using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace EcEniEngine
{
    /// <summary>
    /// Common part of the mailbox init commands of ESI and ENI (InitCmd elements).
    /// </summary>
    public abstract class EcInfoInitCommand : IEcInfoInitCommand
    {
        protected EcInfoInitCommand()
        {
            Transition = new List<EcTransitionType>();
        }

        public List<EcTransitionType> Transition { get; set; }
        public byte[] Data { get; set; }
        public string Comment { get; set; }
        public bool Fixed { get; set; }

        public abstract string Type { get; }

        public virtual string DisplayName
        {
            // The type name is the fallback when there is no comment.
            get { return string.IsNullOrEmpty(Comment) ? Type : Comment; }
        }

        /// <summary>
        /// Reads Fixed, the transitions, the comment and the data of an InitCmd node.
        /// </summary>
        protected void ReadCommon(XPathNavigator node)
        {
            Fixed = EcXmlUtility.GetBool(node, "@Fixed") ?? false;
            var it = node.Select("Transition");
            while (it.MoveNext())
            {
                // Transitions that are not recognised are dropped without a report.
                var transition = EcTransitionTypeHelper.Parse(EcTransitionType.EUndef, it.Current.Value);
                if (transition != EcTransitionType.EUndef)
                    Transition.Add(transition);
            }
            Comment = EcXmlUtility.GetText(node, "Comment");
            var data = EcXmlUtility.GetText(node, "Data");
            // Data stays null without the element. A Data element that is present but cannot be
            // parsed gives an empty array.
            if (data != null)
                Data = EcXmlUtility.ParseHexBinary(data) ?? new byte[0];
        }

        protected void WriteTransitionsAndComment(XmlWriter writer)
        {
            foreach (var transition in Transition)
                writer.WriteElementString("Transition", EcTransitionTypeHelper.GetName(transition));
            if (!string.IsNullOrEmpty(Comment))
            {
                writer.WriteStartElement("Comment");
                // The comment is written as CDATA, so markup characters in it need no escaping.
                writer.WriteCData(Comment);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// The target gets its own list and a cloned array, so later changes to it do not reach
        /// this command.
        /// </summary>
        protected void CopyCommon(EcInfoInitCommand target)
        {
            target.Transition = new List<EcTransitionType>(Transition);
            target.Data = Data == null ? null : (byte[])Data.Clone();
            target.Comment = Comment;
            target.Fixed = Fixed;
        }
    }
}
