/*
 * Import error code, text and block, passed as an array to Initialize.
 */
namespace Pelnolia.S7System.CompilerManagement.Errors
{
    public struct VPImportError
    {
        public int Error;

        public string ErrorDescription;

        public string Block;
    }
}
