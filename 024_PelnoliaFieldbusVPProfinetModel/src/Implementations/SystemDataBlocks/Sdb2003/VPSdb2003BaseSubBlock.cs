using System.Linq;
using System.Reflection;
using System.Text;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2003
{
    /// <summary>
    /// Base of the SDB 2003 parts. Each part starts with its total length (two bytes, high byte
    /// first, counting the length field itself) followed by the block version.
    /// </summary>
    internal class VPSdb2003BaseSubBlock : VPS7SystemDataSubBlock
    {
        public byte BlockVersionMajor { get; set; }

        public byte BlockVersionMinor { get; set; }

        /// <summary> Size the fixed-size parts are padded to. </summary>
        public int DefaultSize { get; set; }

        /// <summary> Position in the parameter stream where the part was read from. </summary>
        public int StartPositionInSdb { get; set; }

        public byte[] Bytes => Binary?.Bytes;

        /// <summary>
        /// Takes the part's bytes from the stream as its length field gives them and returns the
        /// position after the part; a zero or too large length leaves the position unchanged.
        /// </summary>
        public virtual int ExtractBinaryStream(byte[] stream, int pos)
        {
            StartPositionInSdb = pos;
            if (stream == null || pos + 2 > stream.Length)
                return pos;

            int length = ByteHelper.Instance.MakeUShortRev(stream[pos], stream[pos + 1]);
            if (length == 0 || pos + length > stream.Length)
                return pos;

            Binary = new VPBinary { Bytes = ByteHelper.GetBytes(stream, pos, length) };
            return pos + length;
        }

        public virtual string ToExtendedString()
        {
            var builder = new StringBuilder();
            builder.AppendLine(GetType().ToString());
            builder.AppendFormat("Länge - {0} - 0x{0:X4} Bytes", Length);
            builder.AppendLine();
            builder.AppendLine(VPBaseInformationSdb.CreateStreamString(Bytes ?? new byte[0], false));
            return builder.ToString();
        }

        /// <summary>
        /// True when both parts hold the same bytes; the derived parts report their differences
        /// field by field when this is false.
        /// </summary>
        internal virtual bool CompareTo(VPS7SystemDataSubBlock compareBlock)
        {
            var other = compareBlock as VPSdb2003BaseSubBlock;
            return other != null && GeneralFunctions.CompareByteArrays(Bytes, other.Bytes) != -1;
        }

        /// <summary>
        /// Compares one public property of two objects and describes a difference in message.
        /// </summary>
        protected static bool CompareMember(string memberName, object source, object target, out string message)
        {
            message = string.Empty;
            var sourceProperty = source?.GetType().GetProperty(memberName, BindingFlags.Public | BindingFlags.Instance);
            var targetProperty = target?.GetType().GetProperty(memberName, BindingFlags.Public | BindingFlags.Instance);
            if (sourceProperty == null || targetProperty == null)
                return true;

            return CompareValue(memberName, sourceProperty.GetValue(source), targetProperty.GetValue(target), out message);
        }

        /// <summary>
        /// Compares two values; on a difference message reads "name: source --> target".
        /// </summary>
        protected static bool CompareValue(string name, object sourceValue, object targetValue, out string message)
        {
            message = string.Empty;
            if (Equals(sourceValue, targetValue))
                return true;

            message = string.Format("{0}: {1} --> {2}", name, sourceValue, targetValue);
            return false;
        }

        /// <summary>
        /// Compares every readable public property of two objects of the same kind; messages
        /// holds one line per difference.
        /// </summary>
        protected static void CompareObject(object source, object target, out StringBuilder messages)
        {
            messages = new StringBuilder();
            var properties = source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && p.PropertyType != typeof(byte[]));
            foreach (var property in properties)
            {
                string message;
                if (!CompareMember(property.Name, source, target, out message))
                    messages.AppendLine(message);
            }
        }
    }
}
