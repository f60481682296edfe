namespace Pelnolia.VPSystem.VPManagement.CpuControlPanel
{
    /// <summary>
    /// The view model of the CPU control panel, held by IVPModelViewManager.PlcControlPanelViewModel.
    /// </summary>
    public interface IVPPlcControlPanelViewModel
    {
    }
}
