using Pelnolia.Framework.LicenceManagement.Model;

namespace Pelnolia.Framework.LicenceManagement.UI
{
    /// <summary>
    /// Activation dialog content: the fields and commands of the given view model.
    /// </summary>
    public partial class VPActivationControl
    {
        public VPActivationControl(VPActivationControlViewModelBase viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
