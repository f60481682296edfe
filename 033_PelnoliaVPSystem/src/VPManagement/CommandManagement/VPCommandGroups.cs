/*
 * Observable list of command groups with no behavior beyond ObservableCollection's change
 * notifications.
 */
namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    using System.Collections.ObjectModel;

    public class VPCommandGroups : ObservableCollection<IVPCommandGroup>
    {
        public VPCommandGroups() : base()
        {
        }
    }
}
