/*
 * The direction a wizard moves between pages: Forward is 0, Backward is 1.
 */
namespace Pelnolia.VPSystem.VPManagement.DialogFactory
{
    public enum EVPDialogWizardNavigationDirection
    {
        Forward,
        Backward
    }
}
