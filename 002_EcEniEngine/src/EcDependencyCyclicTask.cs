using System.Collections.Generic;
using System.Xml;

namespace EcEniEngine
{
    /// <summary>
    /// The frames a cyclic task of the master sends.
    /// </summary>
    public class EcDependencyCyclicTask
    {
        public EcDependencyCyclicTask()
        {
            Frames = new List<EcDependencyFrame>();
        }

        public string TaskId { get; set; }
        public string Comment { get; set; }

        /// <summary>
        /// Cycle time in µs.
        /// </summary>
        public uint CycleTime { get; set; }

        public List<EcDependencyFrame> Frames { get; private set; }

        /// <summary>
        /// Adds the command to the last frame, or to a new frame when it does not fit.
        /// </summary>
        internal void AddCommand(EcDependencyCyclicCommand cmd)
        {
            var frame = Frames.Count == 0 ? null : Frames[Frames.Count - 1];
            if (frame == null || (frame.Commands.Count > 0 && frame.Length + cmd.FrameLength > EcDependencyFrame.MaxDatagramBytes))
            {
                frame = new EcDependencyFrame();
                Frames.Add(frame);
            }
            frame.Commands.Add(cmd);
        }

        internal void GenerateXml(XmlWriter writer)
        {
            writer.WriteStartElement("Cyclic");
            if (!string.IsNullOrEmpty(Comment))
                writer.WriteElementString("Comment", Comment);
            EcXmlUtility.WriteElement(writer, "CycleTime", CycleTime);
            EcXmlUtility.WriteElement(writer, "TaskId", TaskId);
            foreach (var frame in Frames)
                frame.GenerateXml(writer);
            writer.WriteEndElement();
        }
    }
}
