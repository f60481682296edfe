using System.Windows.Controls;

namespace Pelnolia.Fieldbus.VPEtherCAT.UI.UI
{
    /// <summary>
    ///     Interaction Logic for VPEthercatLogView.xaml: the log entries of the output controller
    ///     that is its DataContext, each with time, device and message.
    /// </summary>
    public partial class VPEthercatLogView : UserControl
    {
        public VPEthercatLogView()
        {
            InitializeComponent();
        }
    }
}
