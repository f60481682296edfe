/*
 * String constants for the two startup modes, Advanced and Legacy.
 */
namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    public struct SVPStartupModes
    {
        public const string Advanced = "Advanced";
        public const string Legacy = "Legacy";
    }
}
