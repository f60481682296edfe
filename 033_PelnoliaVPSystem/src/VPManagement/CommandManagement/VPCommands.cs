/*
 * Observable command list that adds lookup by name and a bulk add that notifies once.
 */
namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;

    public class VPCommands : ObservableCollection<IVPCommand>, IVPCommands
    {
        public VPCommands() : base()
        {
        }

        public VPCommands(IEnumerable<IVPCommand> collection) : base(collection)
        {
        }

        /// <summary>
        /// Skips separators and returns the first command whose name or Parameter text matches,
        /// ignoring case under the invariant culture; null if none does.
        /// </summary>
        public IVPCommand GetCommandByName(string name)
        {
            return this.Where(x => !(x is VPCommandSeparator)).FirstOrDefault(x => string.Equals(x.Identifier.Name, name, System.StringComparison.InvariantCultureIgnoreCase) ||
                                     string.Equals(x.Parameter, name, System.StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Adds to Items directly so no per-item events fire, then raises a single Reset, even for
        /// an empty list.
        /// </summary>
        public void AddRange(IEnumerable<IVPCommand> list)
        {
            foreach (var item in list)
            {
                this.Items.Add(item);
            }
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
