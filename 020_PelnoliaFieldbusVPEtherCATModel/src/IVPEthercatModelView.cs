namespace Pelnolia.Fieldbus.VPEtherCAT.Model
{
    /// <summary>
    /// Defines the minimal value for a Editmodel which is based on a model. Used for the Editors in Pelnolia
    /// </summary>
    public interface IVPEthercatModelView
    {
        /// <summary>
        /// Inits the view model for the view.
        /// </summary>
        void Init();
    }
}
