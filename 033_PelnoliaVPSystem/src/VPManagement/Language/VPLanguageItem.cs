namespace Pelnolia.VPSystem.VPManagement.Language
{
    /// <summary>
    /// Represents a language resource file
    /// </summary>
    public class VPLanguageItem
    {
        /// <summary>
        /// Language key / locale id
        /// </summary>
        public int Key { get; set; }
        /// <summary>
        /// Language name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Name is what selection lists show for this language.
        /// </summary>
        public override string  ToString(){
            return Name;
        }
        /// <summary>
        /// Caption Id
        /// </summary>
        public int CaptionId { get; set; }
    }
}
