/*
 * Holds one SoE init command's ENI information together with the fixed flag, timeout, opcode,
 * element flags, attribute and disabled flag set around it, and writes them all as one InitCmd XML
 * element.
 */
using System.Xml;

namespace EcEniEngine
{
	public class EcDependencySoEInitCommand : IEcDependencyInitCommand
	{
		public EcInfoSoEInitCommand Information								{ get; set; }
		public bool								Fixed										{ get; set; }
		public uint								Timeout										{ get; set; }
		public EcSoeOpCode								OpCode											{ get; set; }
		public EcSoeElementFlags                        Elements                                        { get; set; }
		public uint								Attribute									{ get; set; }
		public bool								Disabled									{ get; set; }

		public EcDependencySoEInitCommand(EcInfoSoEInitCommand info)
		{
			Information = info;
		}

		public IEcInfoInitCommand GetInformation()
		{
			return Information;
		}

		public void GenerateXml(XmlWriter writer)
		{
          writer.WriteStartElement("InitCmd");
          EcXmlUtility.WriteOptionalBoolAttr(writer, "Fixed", Fixed);

          // One Transition element is written for each listed transition, in list order.
          foreach (EcTransitionType transition in Information.Transition)
          {
             writer.WriteElementString("Transition", EcTransitionTypeHelper.GetName(transition));
          }

          // The comment is written as CDATA and is left out when it is null or empty.
          if (!string.IsNullOrEmpty(Information.Comment))
          {
             writer.WriteStartElement("Comment");
             writer.WriteCData(Information.Comment);
             writer.WriteEndElement();
          }

          writer.WriteElementString("Timeout", Timeout.ToString());
			// OpCode and Elements are written as their numeric enum values, not as names.
			writer.WriteElementString("OpCode", ((uint)OpCode).ToString());
			writer.WriteElementString("DriveNo", Information.Chn.ToString());
			writer.WriteElementString("IDN", Information.Idn.ToString());
			writer.WriteElementString("Elements", ((uint)Elements).ToString());
			writer.WriteElementString("Attribute", Attribute.ToString());
			// Data is written as hex text only when it is present, and Disabled only when it is
			// set, so either element may be absent.
			if (Information.Data != null)
			{
				writer.WriteElementString("Data", EcXmlUtility.ToHexBinary(Information.Data));
			}
			if (Disabled) writer.WriteElementString("Disabled", "1");

			writer.WriteEndElement();
		}
	}
}
