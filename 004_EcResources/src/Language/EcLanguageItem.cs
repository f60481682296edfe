/*
 * Plain settable properties describing one language: a key, name, image, fallback key and file
 * filter.
 */
namespace EcResources.Language
{
    public class EcLanguageItem
    {
        public uint Key { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public uint FallBack { get; set; }
        public string FileFilter { get; set; }
    }
}
