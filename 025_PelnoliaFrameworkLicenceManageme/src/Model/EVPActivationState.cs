/*
 * Dialog outcome; ActivateOffline keeps the activation window open, and the other values close it.
 */
namespace Pelnolia.Framework.LicenceManagement.Model
{
    public enum EVPActivationState
    {
        Abort,
        Activate,
        ActivateOffline
    }
}
