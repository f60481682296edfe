namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Maps a help source to a topic id in the help catalog. Init takes the mapping file name and
    /// has to run before GetCatalogTopicId can return a mapped id.
    /// </summary>
    public interface IVPCatalogHelpTopicMapping
    {
        /// <summary>
        /// Ermittelt anhand einer Helpsource die HelpTopicId im Helpcatalog
        /// </summary>
        /// <param name="helpSource"></param>
        /// <returns>HelpTopicId im Helpcatalog</returns>
        string GetCatalogTopicId(IVPHelpTopicProvider helpSource);

        /// <summary>
        /// Init mapping from file
        /// </summary>
        /// <param name="mappingFileName"></param>
        void Init(string mappingFileName);
    }
}
