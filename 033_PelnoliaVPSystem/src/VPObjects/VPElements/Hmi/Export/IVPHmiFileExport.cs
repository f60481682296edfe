/*
 * Exports the HMI project as a tar archive, either written to a given path or returned as a byte
 * array.
 */
using System.IO.Compression;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi.Export
{
    public interface IVPHmiFileExport
    {
        void ExportHmiProjectToTarFile(string path, bool withDialogResult = false);
        byte[] GetHmiProjectAsTarFileByteArray();
    }
}
