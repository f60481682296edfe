/*
 * Keeps variable groups in an observable list; lookup by group type returns the first match or the
 * default value, and AddNew builds, appends and returns a new group.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;

namespace Pelnolia.S7System.S7Variable
{
    public class VPS7VariableGroupCollection<TVariableGroup> : ObservableCollection<TVariableGroup> where TVariableGroup : IVPS7VariableGroup, new()
    {
        public TVariableGroup GetVariableGroupByType(EVPS7VariableGroupType type)
        {
            return this.FirstOrDefault(group => group.GroupType == type);
        }

        public TVariableGroup AddNew()
        {
            var group = new TVariableGroup();
            Add(group);

            return group;
        }
    }
}
