namespace Pelnolia.VPSystem.VPManagement.DialogFactory
{
    using Pelnolia.VPSystem.VPTypes.Enumeration;

    /// <summary>
    /// The answer given to a user request dialog of one context, and whether the user asked not to
    /// be asked again.
    /// </summary>
    public class VPDialogContext
    {
        public bool DontShowAnymore { get; set; }

        public EVPDialogButtonTypes DialogResult { get; set; }
    }
}
