/*
 * Contract for a system-defined submodule: subslot and ident numbers held as strings with
 * read-only numeric views, a name and a parameterization flag.
 */
namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    #region

    #endregion

    public interface IVPSystemDefinedSubmoduleItem
    {
        #region Properties

        string SubslotNumber { get; set; }
        uint SubslotNumberAsValue { get; }
        string SubmoduleIdentNumber { get; set; }
        uint SubmoduleIdentNumberAsValue { get; }
        string Name { get; }
        bool ParameterizationDisallowed { get; set; }

        #endregion
    }
}
