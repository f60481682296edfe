using System.Collections.Generic;
using System.Windows.Controls;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.Controls
{
    /// <summary>
    /// List of the groups of a group dialog. Selecting a group marks it selected, clears the mark of
    /// the others and runs GroupItemChangedCommand with the group's Index. Separators cannot be
    /// selected.
    /// </summary>
    public class CVPDialogGroupTray : ListBox
    {
        private List<IVPDialogGroupItem> _groupItems;

        public CVPDialogGroupTray()
        {
            SelectionMode = SelectionMode.Single;
            DisplayMemberPath = nameof(IVPDialogGroupItem.Caption);
        }

        public List<IVPDialogGroupItem> GroupItems
        {
            get => _groupItems;
            set
            {
                _groupItems = value;
                ItemsSource = value;
            }
        }

        public VPDelegateCommand<int> GroupItemChangedCommand { get; set; }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            if (!(SelectedItem is IVPDialogGroupItem selected))
                return;

            if (selected.IsSeperator)
            {
                SelectedItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
                return;
            }

            if (_groupItems != null)
            {
                foreach (var item in _groupItems)
                    item.IsSelected = ReferenceEquals(item, selected);
            }

            if (GroupItemChangedCommand != null && GroupItemChangedCommand.CanExecute(selected.Index))
                GroupItemChangedCommand.Execute(selected.Index);
        }
    }
}
