namespace Pelnolia.VPSystem.VPObjects.Extensions
{
    /// <summary>
    /// Where the template of an organisation block comes from: its block number in the OB library
    /// of the code catalogue, else the template name and sort in the metadata.
    /// </summary>
    public class VPBlockTypeTemplateSource
    {
        public int Number { get; set; }

        public string Template { get; set; }

        public string Sort { get; set; }
    }
}
