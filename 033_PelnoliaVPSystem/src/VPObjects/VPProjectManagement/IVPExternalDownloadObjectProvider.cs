using Pelnolia.VPSystem.VPObjects.VPModuls;

namespace Pelnolia.VPSystem.VPObjects.VPProjectManagement
{
    /// <summary>
    /// Handles the filtering of which download object should be sent to the device. 
    /// It is to be set in the ActiveProject of the ProjectSolution and is checked before an package is deployed.
    /// </summary>
    public interface IVPExternalDownloadObjectProvider
    {
        /// <summary>
        /// Returns wether the download object for its device should be sent to the IVPExternalDownloadObjectProvider#device
        /// </summary>
        /// <param name="device">the device the download object belongs to, that should be checked if it should be downloaded</param>
        /// <param name="downloadObject">the download object</param>
        /// <returns>True if the object should be downloaded, false otherwise</returns>
        bool CheckDownloadObject(IVPDevice device, IVPDownloadObject downloadObject);
    }
}
