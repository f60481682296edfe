using Pelnolia.VPSystem.VPManagement.DialogFactory;

namespace Pelnolia.Controls
{
    /// <summary>
    /// Entry of a group dialog's group list; the index names the dialog content that it shows.
    /// </summary>
    public class CVPDialogGroupItem : IVPDialogGroupItem
    {
        public CVPDialogGroupItem(int index)
        {
            Index = index;
        }

        public string Caption { get; set; }

        public int Index { get; set; }

        public bool IsSelected { get; set; }

        public bool IsSeperator { get; set; }
    }
}
