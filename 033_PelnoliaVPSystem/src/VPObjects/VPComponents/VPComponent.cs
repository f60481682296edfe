/*
 * Abstract base for hardware components in a device's item tree. It reads captions, order info,
 * and slot and rack numbers from the item's definition and configuration data and offers them to
 * the tree view. Init runs separately from the constructor: it fetches the delete command, sets
 * the first tree caption and loads slot and rack from configuration into the backing fields, which
 * the SlotNumber and RackNumber setters later write back. ExchangeData runs on the background
 * dispatcher and writes modification info, the comment, CPU OB61 settings and the exchangeable
 * child elements back into the item data, then validates the elements. Each observer of object
 * actions is held once and is notified through UpdateObservers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.VPSystem.VPTypes.Observer;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi.Base;
using VPElements = Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.VPSystem.VPObjects.VPComponents
{
    public abstract class VPComponent : VPItem, IVPComponent, IVPItemUIOwner, IObservable<EVPObjectAction>, IVPItem, IVPGlobalEventCacheOwner, IVPExchangeable, IVPTreeItemExtension, IVPTreeItemDelete
    {
        public delegate void VPChangeComponentDelegate(IVPComponent sender);

        /// <summary>
        /// Backing field that Init fills from the "slotNo" configuration value, or 0 if that value
        /// does not parse. The setter writes it back to configuration.
        /// </summary>
        private int _slotNo;
        private int _rackNo;
        private string _comment;
        /// <summary>
        /// Running count shown in each property-change debug trace. It is incremented before
        /// formatting, so the first trace shows 1.
        /// </summary>
        private uint _propChangedCount = 0;

        /// <summary>
        /// Raised only through OnChangeComponent, with this component as the sender.
        /// </summary>
        public event VPChangeComponentDelegate ChangeComponent;

        #region IVPItemUIOwner
        public IVPItemUI ItemUI { get; set; }
        #endregion

        #region IVPComponent

        /// <summary>
        /// True only when at least one child element implements IElementConfiguration, so a
        /// component with no elements yields false.
        /// </summary>
        public bool HasConfiguration
        {
            get {
                var moduleConfigElements = this.Elements;

                if (moduleConfigElements.Count() == 0 || 
                    !moduleConfigElements.OfType<Pelnolia.VPSystem.VPObjects.VPElements.IElementConfiguration>().Any())
                {
                    return false;
                }
                return true;
            }
        }

        #region Caption

        /// <summary>
        /// Fallback order is the component's own template name, then the owner's template name for
        /// CPUs only, then the configuration name. Example: a CPU with an empty own templ_name
        /// takes the owner's value, and if that is also empty it takes the configuration name.
        /// </summary>
        public virtual string Caption
        {
            get
            {
                string cap = this.ItemData.Definitions.GetValue("templ_name", "value");
                if (string.IsNullOrEmpty(cap))
                {
                    // fuer CPUs GSDs nehmen wenn templ_name nicht gesetzt:
                    if (this is ICmpCpu)
                    {
                        cap = ItemOwner.ItemData.Definitions.GetValue("templ_name", "value");

                    }
                }
                if (string.IsNullOrEmpty(cap))
                {
                    cap = this.ItemData.Configurations.Name;
                }
                return cap;
            }
        }

        #endregion

        #region SlotNumber

        public int SlotNumber
        {
            // Returns only the cached field and never re-reads configuration, so the value is
            // whatever Init parsed or the last setter stored.
            get
            {
                return _slotNo;
            }
            set
            {
                _slotNo = value;
                // Stored as uint, the same key that Init parses on load.
                this.ItemData.Configurations.SetValue("slotNo", "value", (uint)_slotNo);
            }
        }

        #endregion

        #region RackNumber
        public int RackNumber
        {
            get
            {
                return _rackNo;
            }
            set
            {
                _rackNo = value;
                this.ItemData.Configurations.SetValue("rackNo", "value", (uint)_rackNo);
            }
        }

        #endregion

        #region ModulShortInfo

        /// <summary>
        /// Falls back to Caption, so it is empty only when shortInfo and every Caption fallback are
        /// empty.
        /// </summary>
        public virtual string ModulShortInfo
        {
            get
            {
                string info = this.ItemData.Definitions.GetValue("shortInfo", "value");
                if (string.IsNullOrEmpty(info))
                {
                    info = this.Caption;
                }
                return info;
            }
        }

        #endregion

        #region ModuleInfo

        /// <summary>
        /// Returns the stored orderNo as it is, with no fallback. TreeCaption uses it in most of
        /// its formats.
        /// </summary>
        public virtual string ModulOrderInfo
        {
            get
            {
                string info = this.ItemData.Definitions.GetValue("orderNo", "value");

                return info;
            }
        }

        #endregion

        #region Comment

        /// <summary>
        /// Kept only in the field until ExchangeData copies it into the configuration comment. The
        /// setter raises a notification through the overridden OnPropertyChanged, so it also writes
        /// a debug trace.
        /// </summary>
        public string Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                _comment = value;

                this.OnPropertyChanged("Comment");
            }
        }

        #endregion

        #region Elements

        /// <summary>
        /// Returns the SubItems that are of type VPElement. The query is lazy, so it is evaluated
        /// again on each enumeration.
        /// </summary>
        public IEnumerable<VPElements.IVPElement> Elements
        {
            get
            {
                return (from item in this.SubItems.OfType<VPElements.VPElement>()
                        select item);
            }
        }

        #endregion

        #region OnBoardCps

        /// <summary>
        /// Only CP elements flagged as on-board, sorted by their VBus child slot.
        /// </summary>
        public IEnumerable<VPElements.IVPElementCp> OnBoardCps
        {
            get
            {
                return (from e in Elements
                        where e is VPElements.IVPElementCp && (e as VPElements.IVPElementCp).IsOnBoard
                        orderby (e as VPElements.IVPElementCp).OnBoardValues.VBusChildSlot
                        select e as VPElements.IVPElementCp);
            }
        }

        #endregion

        #endregion

        #region IVPTreeItemExtension
        /// <summary>
        /// Without an IVPDevice owner the caption shows rack and slot. If the device's components
        /// span more or fewer than one distinct rack number, it shows rack, slot and order number.
        /// With a single rack the format depends on the kind: an EM shows caption and order number,
        /// a CPU shows caption and slot, an HMI shows the caption alone, and others show slot and
        /// order number. Example: two components both on rack 0 give a count of 1, so a CPU in slot
        /// 2 reads "Caption [Slot2]".
        /// </summary>
        public virtual string TreeCaption
        {
            get
            {
                string info;
                if ((!(this.ItemOwner is IVPDevice ownerDevice)))
                {
                    info = $"{Caption} [Rack:{RackNumber}, Slot{SlotNumber}]";
                }
                else
                {
                    int cnt = (from item in ownerDevice.Components
                               select item.RackNumber).Distinct().Count();
                    if (cnt != 1)
                    {
                        return $"{Caption} [Rack:{RackNumber}, Slot{SlotNumber}: {this.ModulOrderInfo}]";
                    }


                    switch (this)
                    {
                        case IVPComponentEm _:
                            return Caption + " [" + ModulOrderInfo + "]";
                        case ICmpCpu _:
                            return $"{Caption} [Slot{SlotNumber}]";
                        case IVPHmiComponent _:
                            return Caption ?? "";
                        default:
                            return $"{Caption} [Slot{SlotNumber}: {ModulOrderInfo}]";
                    }
                }
                return info;
            }
        }

        /// <summary>
        /// No child tree nodes or business items by default. Derived components can override these.
        /// </summary>
        public virtual IEnumerable<object> TreeItems => null;
        public virtual IEnumerable<VPObject> TreeBusinessItems => null;
        #endregion

        #region IObserver

        #region DeleteCommand

        /// <summary>
        /// Identifier names of commands generated for a component. Init keeps the command whose
        /// name equals the delete constant.
        /// </summary>
        public const string DELETE_COMPONENT_COMMAND_PARAMETER = "deleteComponent";
        public const string SM_DIAGNOSTIC_COMMAND_PARAMETER = "smDiagnostic";
        public const string DELETE_COMPONENT_SILENTLY_COMMAND_PARAMETER = "deleteComponentSilently";
        
        public const string COPY_COMPONENT_COMMAND_PARAMETER = "copyComponent";
        public const string CUT_COMPONENT_COMMAND_PARAMETER = "cutComponent";
        public const string PASTE_COMPONENT_COMMAND_PARAMETER = "pasteComponent";
        
        public const string EXPORT_CP_HW_WLD = "exportCPHwWld";
        /// <summary>
        /// Null until Init runs. It stays null if the factory yields no command with the delete
        /// identifier.
        /// </summary>
        public IVPCommand DeleteCommand { get; private set; }

        #endregion

        /// <summary>
        /// Holds each observer at most once, because Subscribe ignores duplicates.
        /// </summary>
        readonly List<IObserver<EVPObjectAction>> _observers = new List<IObserver<EVPObjectAction>>();

        /// <summary>
        /// Returns an unsubscriber over this list even when the observer was already present.
        /// </summary>
        public IDisposable Subscribe(IObserver<EVPObjectAction> observer)
        {
            if (!_observers.Contains(observer))
            {
                _observers.Add(observer);
            }

            return new VPSystemObserverUnsubscriber<EVPObjectAction>(_observers, observer);
        }

        /// <summary>
        /// Iterates a copy of the list, so an observer that unsubscribes during OnNext does not
        /// change the sequence being looped over.
        /// </summary>
        public void UpdateObservers(EVPObjectAction itemStatus)
        {
            // Loop over the observers in the list:
            _observers.ToList().ForEach(item => item.OnNext(itemStatus));
        }
        #endregion

        /// <summary>
        /// Configures the tree UI between SuspendNotification and UnSuspendNotification. The node
        /// starts hidden, with no child or business items and the IO component icon.
        /// </summary>
        protected VPComponent(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
            this.ItemUI = new VPItemUI(this);

            this.ItemUI.SuspendNotification();
            this.ItemUI.IsItemTree = true;
            this.ItemUI.ItemTree.HasTreeItems = false;
            this.ItemUI.ItemTree.HasTreeBusinessItems = false;
            this.ItemUI.ItemTree.IsVisible = false;
            this.ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/Basic/IoComponent_16.png";
            this.ItemUI.ImageSource = "/Pelnolia.Icons;component/Basic/IoComponent_16.png";
            this.ItemUI.UnSuspendNotification();
        }

        /// <summary>
        /// Disposes the UI wrapper before the base disposal.
        /// </summary>
        protected override void OnDispose()
        {
            ItemUI?.OnDispose();
            base.OnDispose();
        }

        /// <summary>
        /// Called after construction. Here the tree caption is set from templ_name, else the
        /// configuration name, else ToString, whereas Caption uses its own fallbacks.
        /// </summary>
        public virtual void Init()
        {
            this.DeleteCommand = (from e in VPBindingManager.Instance.ModelViewManager.CommandManager.Factory.GenerateCommands(this) where e.Identifier.Name == DELETE_COMPONENT_COMMAND_PARAMETER select e).FirstOrDefault();

            // TemplateCaption
            string templateCaption = ItemData.Definitions.GetValue("templ_name", "value");
            if (string.IsNullOrEmpty(templateCaption))
            {
                templateCaption = ItemData.Configurations.GetValue("name", "value");
            }

            if (string.IsNullOrEmpty(templateCaption))
            {
                templateCaption = this.ToString();
            }
            this.ItemUI.ItemTree.TreeCaption = templateCaption;

            // TryParse writes straight to the field, so no setter runs and configuration is not
            // rewritten. A missing or unparsable value leaves 0.
            if (!int.TryParse(this.ItemData.Configurations.GetValue("slotNo", "value"), out _slotNo))
            {
                _slotNo = 0;
            }

            if (!int.TryParse(this.ItemData.Configurations.GetValue("rackNo", "value"), out _rackNo))
            {
                _rackNo = 0;
            }

            // CPUs load their OB61 settings here, and ExchangeData saves them back.
            if (this is ICmpCpu cpu)
            {
                if (cpu.Ob61Settings != null)
                {
                    cpu.Ob61Settings.Load(ItemData);
                }
            }
        }

        public void OnChangeComponent()
        {
            ChangeComponent?.Invoke(this);
        }

        /// <summary>
        /// Runs its body through the background dispatcher and returns its result. Sort, owner id,
        /// modification user, modification time and comment are written only while the item info
        /// view is busy.
        /// </summary>
        public virtual bool ExchangeData()
        {
            return VPApplicationDispatcherContainer.BackgroundFunc(() =>
            {
                if (ItemUI.IsItemInfo && ItemUI.ItemInfo.IsBusy)
                {
                    ItemData.Data.SetValue("sort", "elementary");

                    if (ItemOwner != null)
                    {
                        // The owner id is set only when an owner exists.
                        ItemData.Data.SetValue("ownerid", ItemOwner.ItemData.DataGuid);
                    }

                    string user;
                    if (VPBindingManager.Instance.UserManagement.CurrentUser != null)
                    {
                        // use the logged user
                        user = VPBindingManager.Instance.UserManagement.CurrentUser.Name;
                    }
                    else
                    {
                        // user is unknow, use env
                        user = Environment.UserName;
                    }

                    ItemData.Definitions.SetValue("modificationUser", "value", user);
                    ItemData.Definitions.SetValue("modificationtime", "value", VPDataConvertFunction.GetUtcTimeStamp(DateTime.Now));
                    ItemData.Configurations.Comment = Comment;
                }

                // The OB61 settings are saved whatever the busy state.
                if (this is ICmpCpu cpu)
                {
                    cpu.Ob61Settings?.Save(ItemData);
                }

                // Elements: 
                if (Elements.OfType<IVPExchangeable>().Any(elem => VPApplicationDispatcherContainer.BackgroundFunc(elem.Exchange) == false))
                {
                    VPLoggingFunctions.Write(this, "Exchanging any parameter data of component " + Name + " is failed", VPLogCategory.ProjectLog);
                    return false;
                }

                // Validation is reached only after every element exchange has succeeded.
                if (!ItemData.Validate<VPElements.VPElement>(Elements.Cast<VPElements.VPElement>()))
                {
                    VPLoggingFunctions.Write(this, "Validate of component " + Name + " is failed", VPLogCategory.ProjectLog);
                    return false;
                }
                return true;
            });
        }

        /// <summary>
        /// The explicit interface entry forwards to the virtual ExchangeData, so overrides in
        /// derived components apply here too.
        /// </summary>
        bool IVPExchangeable.Exchange()
        {
            return ExchangeData();
        }

        /// <summary>
        /// Writes a debug trace with a running count and raises the property change notification.
        /// </summary>
        /// <param name="propertyName">Propertyname</param>
        public override void OnPropertyChanged(string propertyName)
        {
            VPDebugProvider.WriteLine($"Component Property Change: {++_propChangedCount} -- {propertyName}");
            base.OnPropertyChanged(propertyName);
        }
    }
}
