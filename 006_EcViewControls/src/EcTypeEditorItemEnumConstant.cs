/*
 * Pairs an enum constant's name with its number; ToString gives text such as "Off (0)".
 */
namespace EcViewControls
{
    using System.Windows;

    public class EcTypeEditorItemEnumConstant
    {
        public string Name { get; set; }
        public uint Value { get; set; }
        public override string ToString()
        {
            return string.Format("{0} ({1})", Name, Value);
        }
    }
}
