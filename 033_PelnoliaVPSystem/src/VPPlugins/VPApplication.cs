/*
 * Describes one open application view. It pairs a plugin, a command, a content object and an item.
 * Header and ImageSource are derived from these when they are set and fall back to stored values
 * otherwise. Setting Item subscribes to its PropertyChanged, so a Name change raises a Header
 * change. UpdateLanguage re-raises the display properties and forwards the call to the plugin.
 */
using System.Windows;
using System.Windows.Controls;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.VPSystem.VPPlugins
{
    public class VPApplication : VPObject
    {
        public VPPlugin Plugin { get; set; }
        public IVPCommand Command { get; set; }
        public object Content { get; set; }

        private IVPItem _item;
        public IVPItem Item
        {
            get
            { return _item; }
            // The value must be a non-null VPItem, because it is cast and subscribed to.
            set
            {
                _item = value;
                ((VPItem)_item).PropertyChanged += OnItem_PropertyChanged;
            }
        }

        private string _header = "Application";
        /// <summary>
        /// With both Command and Item set, these cases return only the command's localized caption:
        /// projects, devices, the two list parameters and the two string ActivParameters. Item-UI
        /// owners return their tree caption, and anything else returns "caption - configuration
        /// name". Example: a command whose localized title is "Edit" on an item configured as
        /// "Rack1" gives "Edit - Rack1". Without a command, the item UI's caption is used when the
        /// plugin has an item; the stored _header comes last.
        /// </summary>
        public string Header
        {
            get
            {
                if (Command != null && Item != null)
                {
                    if (Item is IVPProject) return VPSystemLanguageManager.Instance.GetText(Command.Title.CaptionId);
                    if (Item is IVPDevice) return VPSystemLanguageManager.Instance.GetText(Command.Title.CaptionId);
                    if (Command.Parameter == "showReferenceList") return VPSystemLanguageManager.Instance.GetText(Command.Title.CaptionId);
                    if (Command.Parameter == "showAssignmentList") return VPSystemLanguageManager.Instance.GetText(Command.Title.CaptionId);

                    if ((Command.ActivParameters is string) && ((string)Command.ActivParameters == "openTranslations" || (string)Command.ActivParameters == "openUserAdministration"))
                        return VPSystemLanguageManager.Instance.GetText(Command.Title.CaptionId);

                    if (Item is IVPItemUIOwner)
                    {
                        return ((IVPItemUIOwner)Item).ItemUI.ItemTree.TreeCaption;
                    }

                    return VPSystemLanguageManager.Instance.GetText(Command.Title.CaptionId) + " - " + Item.ItemData.Configurations.Name;
                }

                if (Plugin != null && Plugin.Item != null && Item is IVPItemUIOwner)
                {
                    return ((IVPItemUIOwner)Item).ItemUI.IsItemTree
                        ? ((IVPItemUIOwner)Item).ItemUI.ItemTree.TreeCaption
                        : ((IVPItemUIOwner)Item).ItemUI.UiCaption;
                }

                return _header;
            }
            set { _header = value; }
        }

        private string _imageSource;
        /// <summary>
        /// The command's image wins; otherwise the item UI's image under the same condition as
        /// Header; otherwise the stored value.
        /// </summary>
        public string ImageSource
        {
            get
            {
                if (Command != null)
                    return Command.Title.ImagePath;

                if (Plugin != null && Plugin.Item != null && Item is IVPItemUIOwner)
                    return ((IVPItemUIOwner)Item).ItemUI.ImageSource;

                return _imageSource;
            }
            set { _imageSource = value; }
        }

        /// <summary>
        /// Plugin must be set, since it is called without a null check.
        /// </summary>
        public void UpdateLanguage()
        {
            this.RaisePropertyChanged(p => Header);
            this.RaisePropertyChanged(p => ImageSource);
            this.RaisePropertyChanged(p => Content);
            this.RaisePropertyChanged(p => Plugin);
            Plugin.UpdateLanguage();
        }

        /// <summary>
        /// Only a Name change on the current Item refreshes Header; other properties and senders
        /// are ignored.
        /// </summary>
        private void OnItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender == Item && e.PropertyName == "Name")
            {
                OnPropertyChanged("Header");
            }
        }
    }
}
