/*
 * Reasons a project file fails to load: missing, higher version, or invalid format.
 */
namespace Pelnolia.S7System.Enumeration
{
    public enum EVPS7ProjectFileSerializerLoadError
    {
        FileMissing,
        FileVersionIsHigher,
        FileFormatInvalid
    }
}
