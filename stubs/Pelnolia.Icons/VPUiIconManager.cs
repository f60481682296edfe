// Stand-in for the icon manager of the product's icon assembly, which the first commit does not
// hold, nor its images or their numbering. It knows no image id, so every id gives no path, and
// the callers show no image.
namespace Pelnolia.Icons
{
    public sealed class VPUiIconManager
    {
        public static VPUiIconManager Instance { get; } = new VPUiIconManager();

        private VPUiIconManager()
        {
        }

        /// <summary>
        /// Pack path of the image with this id, or null where the id is unknown.
        /// </summary>
        public string GetPathById(int imageId)
        {
            return null;
        }
    }
}
