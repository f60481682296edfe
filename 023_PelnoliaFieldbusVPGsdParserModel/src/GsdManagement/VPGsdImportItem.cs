/*
 * Holds the data of one GSD entry offered for import, along with its checked, installed and
 * enabled state. When the check changes, it notifies an import manager if one is set.
 */
namespace Pelnolia.Fieldbus.VPGsdParser.Model.GsdManagement
{
    using System;
    using System.Drawing;
    using System.Linq.Expressions;
    using Pelnolia.Fieldbus.VPGsdParser.Model.GsdFile;
    using Pelnolia.VPSystem.VPObjects;
    using Pelnolia.VPSystem.VPTypes.Extension;

    public class VPGsdImportItem : VPObject
    {
        /// <summary>
        /// May be null; when set, IsChecked notifies it so that IsValidToInstall is re-evaluated.
        /// </summary>
        public VPGsdImportManager ImportManager;

        private bool _isChecked;

        public VPGsdImportItem()
        {
            // Each new item gets its own random Id, which the setter can later overwrite.
            this.Id = Guid.NewGuid();
        }

        public VPGsdStation GsdStation { get; set; }

        public string Name { get; set; }

        public string Order { get; set; }

        public string Vendor { get; set; }

        public string Type { get; set; }

        public string Family { get; set; }

        public string Path { get; set; }

        public string File { get; set; }

        public string GsdVersion { get; set; }

        public Image Image { get; set; }

        public string Language { get; set; }

        public int LanguageId { get; set; }

        public Guid Id { get; set; }

        public bool IsChecked
        {
            get
            {
                return this._isChecked;
            }

            set
            {
                this._isChecked = value;
                // Both notifications fire on every assignment, even when the value does not
                // change, and this item's own notification comes before the manager's.
                this.RaisePropertyChanged<VPGsdImportItem, bool>(p => p.IsChecked, false);
                if (this.ImportManager != null) this.ImportManager.OnPropertyChanged("IsValidToInstall");
            }
        }

        public string InstallState { get; set; }

        public bool IsInstalled { get; set; }

        public bool IsEnable { get; set; }

    }
}
