/*
 * Holds the display state of one item's UI: caption, icon paths, context and the tree, menu and
 * info companions created against it. Icon paths are kept as strings, and the 16×16 WPF Image is
 * built lazily from ImageSource on the first read of ImageObject. That image is dropped again
 * whenever ImageSource changes. Change notification is suspended during construction and can be
 * toggled by callers. For project children, the effective suspension also follows the binding
 * manager's project-tree flag. Disposal tears down the tree, menu and info companions before
 * releasing its own references.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPTypes.Constants;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    public class VPItemUI : VPObject, IVPItemUI, IVPObject, IVPGlobalEventCacheOwner
    {
        private bool _isItemTree;
        private Image _imageObject;
        private bool _isItemInfo;
        private BitmapImage _bitmapImage;
        private string _imageSource;

        public int Context { get; set; }

        /// <summary>
        /// Falls back to ToString() when there is no owner; a non-null owner is cast to IVPItem, so
        /// an owner that does not implement that interface throws here.
        /// </summary>
        public virtual string UiCaption => ItemUIOwner != null ? ((IVPItem)ItemUIOwner).Name : ToString();

        public IVPItemUIOwner ItemUIOwner { get; set; }

        public IVPTreeItem ItemTree { get; set; }

        public IVPMenuItem ItemMenu { get; }

        public string ImageSource
        {
            get => _imageSource;
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                if (Equals(_imageSource, value))
                {
                    return;
                }
                
                // Empty values and repeats are ignored above, so notifications are raised only for
                // a real change. Any path under the catalog images folder is swapped for a fixed
                // basic icon path before it is stored.
                _imageSource = value.StartsWith("/Pelnolia.Icons;component/Catalog/Images/") ? "/Pelnolia.Icons;component/Basic/IoComponent_16.png" : value;

                // Clearing the cache makes the next ImageObject read build a new image from the
                // stored path.
                _imageObject = null;
                this.RaisePropertyChanged(p => p.ImageObject, false); // no transfer as always a new object is created in ImageObject!!!!!!!
                this.RaisePropertyChanged(p => p.ImageSource, false);
            }
        }

        public BitmapImage BitmapImage
        {
            get => _bitmapImage;
            set
            {
                // A null value is ignored, leaving the previous bitmap in place.
                if (value != null)
                {
                    _bitmapImage = value;

                    // Freezing must run on the thread that owns the bitmap; otherwise it is queued
                    // on the owner's dispatcher.
                    if (_bitmapImage.Dispatcher?.CheckAccess() == true)
                    {
                        _bitmapImage.Freeze();
                        return;
                    }

                    // The bitmap is captured in a local so the queued freeze acts on this instance
                    // even if the property is set again before the dispatcher runs it; without an
                    // owning dispatcher, the current thread's dispatcher is used.
                    var bitmapToFreeze = _bitmapImage;
                    var executeAction = new Action(() => bitmapToFreeze.Freeze());

                    (bitmapToFreeze.Dispatcher ?? Dispatcher.CurrentDispatcher).BeginInvoke(executeAction);
                }
            }
        }

        public Image ImageObject
        {
            // When ImageSource is empty, CreateImageObject returns null, so the getter yields null
            // and tries again on the next read.
            get => _imageObject ?? (_imageObject = CreateImageObject());
            set => _imageObject = value;
        }

        public string ExpandedImageSource { get; set; }
        public string HoverImageSource { get; set; }

        public bool IsItemTree
        {
            get => _isItemTree;
            set
            {
                _isItemTree = value;
                // The tree item is created only once; setting the flag to false later keeps the
                // existing ItemTree.
                if (_isItemTree && ItemTree == null)
                {
                    ItemTree = new VPTreeItem(this);
                }
            }
        }

        public bool IsItemInfo
        {
            get => _isItemInfo;
            set
            {
                _isItemInfo = value;
                if (_isItemInfo && ItemInfo == null)
                {
                    ItemInfo = new VPItemUIInfo(this);
                }
            }
        }

        public IVPItemUIInfo ItemInfo { get; set; }

        public override bool IsObjectChangeNotificationSuspended
        {
            // The public getter goes through the explicit IVPObject implementation, so reads see
            // the combined flag while the setter writes only the base flag.
            get => ((IVPObject)this).IsObjectChangeNotificationSuspended;
            protected set => base.IsObjectChangeNotificationSuspended = value;
        }

        /// <summary>
        /// True when the base flag is set, or when this item is a project child and the binding
        /// manager has project-tree notification suspended.
        /// </summary>
        bool IVPObject.IsObjectChangeNotificationSuspended => base.IsObjectChangeNotificationSuspended || (IsProjectChildren && VPBindingManager.Instance.IsNotifyProjectTreeSuspended);

        public VPItemUI(IVPItemUIOwner itemOwner) : base()
        {
            // The base flag stays set while the defaults below are assigned and is cleared as the
            // last step.
            base.IsObjectChangeNotificationSuspended = true;
            Context = SVPGlobalConstants.ApplicationContextGeneral;
            ItemUIOwner = itemOwner;
            ItemMenu = new VPMenuItem(this);
            ImageSource = "/Pelnolia.Icons;component/Basic/FolderClosed_16.png";
            DragImageSource = "/Pelnolia.Icons;component/Basic/FolderClosed_16.png";
            HoverImageSource = "/Pelnolia.Icons;component/Basic/FolderClosed_16.png";
            ExpandedImageSource = "/Pelnolia.Icons;component/Basic/FolderOpen_16.png";
            base.IsObjectChangeNotificationSuspended = false;
        }

        protected override void OnDispose()
        {
            // The companions are disposed before the owner reference is cleared and before the
            // base disposal runs.
            ItemTree?.OnDispose();
            ItemMenu?.Dispose();
            ItemInfo?.OnDispose();
            _imageObject = null;
            BitmapImage = null;
            ItemUIOwner = null;
            base.OnDispose();
        }

        public void SuspendNotification()
        {
            IsObjectChangeNotificationSuspended = true;
        }

        public void UnSuspendNotification()
        {
            IsObjectChangeNotificationSuspended = false;
        }

        void IVPItemUI.OnDispose()
        {
            OnDispose();
        }

        #region Private Methods
        private Image CreateImageObject()
        {
            if (string.IsNullOrEmpty(ImageSource))
            {
                return _imageObject;
            }
            // Fixed 16×16 size; RelativeOrAbsolute lets component-relative resource paths, such as
            // the defaults set in the constructor, be used as the source.
            Image imageObject = new Image { Width = 16, Height = 16 };
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(ImageSource, UriKind.RelativeOrAbsolute);
            bitmap.EndInit();
            imageObject.Source = bitmap;

            return imageObject;
        }

        #endregion
        
        public void OnAction()
        {
        }

        public void DoCommand(string cmd)
        {
        }
        
        public string DragImageSource { get; set; }

        public string ExternalFileLink { get; set; }
    }
}
