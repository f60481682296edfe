/*
 * Contract for plug-in controls that say whether to show themselves and react to tab selection.
 */
using EcViewModel.TreeTabVM.RootVM;

namespace Pelnolia.Fieldbus.VPEtherCAT.UI.Model
{
  public interface IVPPlugInControl
  {
    bool DisplayControl { get; }
    void OnUserSelectionChanged(PluginTabViewModel viewModel);
  }
}
