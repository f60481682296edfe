using EcViewPlugin;

namespace EcViewModel.TreeTabVM.RootVM
{
    /// <summary>
    /// The tab that shows the user control of a plug-in; the control names the tab.
    /// </summary>
    public class PluginTabViewModel : WorkspaceViewModel
    {
        public PluginTabViewModel(MainDialogViewModel mainViewModel, EcViewPluginUserControl pluginUserControl)
            : base(mainViewModel)
        {
            PluginUserControl = pluginUserControl;
        }

        public EcViewPluginUserControl PluginUserControl { get; private set; }

        public override string DisplayName
        {
            get { return PluginUserControl.GetTabPageName(); }
        }
    }
}
