/*
 * Movicon licence kinds; the Movicon manager stores Standard by its name.
 */
namespace Pelnolia.Framework.LicenceManagement.BusinessLogic
{
    public enum EVPMoviconLicenceTypes
    {
        Standard,
        Demo
    }
}
