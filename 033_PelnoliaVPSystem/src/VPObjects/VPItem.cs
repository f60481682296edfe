using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPObjects.VPCollections;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;


namespace Pelnolia.VPSystem.VPObjects
{
    /// <summary>
    /// Basisobjekt für Besitzer von Projektelementen
    /// </summary>
    public abstract class VPItem : VPObject, IVPItem, IVPItemOwner, IVPGlobalEventCacheOwner, IVPMessages, IVPReportItem
    {
        #region fields
        /// <summary>
        /// Null means the item has no owner; ItemOwner then returns the item itself.
        /// </summary>
        private IVPItemOwner _ownerItem;

        private const string DefaultProjectName = "defaultproject";
        #endregion

        protected virtual bool IsObjectNotificationForce
        {
            get { return false; }
        }

        #region implementation of IVPItem

        /// <summary>
        /// Bezeichnung des Objekts
        /// </summary>
        public virtual string Name
        {
            // Falls back to ToString when there is no data object. The setter has no such check
            // and throws on null ItemData.
            get { return ItemData == null ? ToString() : ItemData.Name; }
            set
            {
                if (ItemData.Name != value)
                {
                    ItemData.Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Beinhaltendes Objekt
        /// </summary>
        public IVPItem ItemOwner
        {
            // The root item returns itself, so walking up owners must stop when ItemOwner == this,
            // not on null.
            get { return (_ownerItem == null) ? this : _ownerItem as IVPItem; }
            internal set { _ownerItem = value as IVPItemOwner; }
        }

        /// <summary>
        /// Sub-Elemente des Objekts
        /// </summary>
        public VPItemCollection SubItems { get; protected set; }

        public IVPItemDataObject ItemData { get; }

        /// <summary>
        /// Übergeordnetes Projekt-Objekt
        /// </summary>
        public IVPProject OwnerProject { get; set; }
        #endregion

        #region objectinitialization

        protected VPItem(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
        {
            _ownerItem = owner;
            OwnerProject = ownerProject;

            // ItemData and SubItems must exist before Initialize, which fills SubItems from the
            // data.
            ItemData = data;
            SubItems = new VPItemCollection { Owner = this };
            Initialize();
        }

        private void Initialize()
        {
            try
            {
                // Change notifications stay off while sub items are built and are turned back on
                // in finally, even if a sub item fails to be created.
                IsObjectChangeNotificationSuspended = true;

                if (ItemData != null)
                {
                    ItemData.OwnerItem = this;

                    // Achtung, das muss am Ende des Konstruktors sein
                    if ((OwnerProject == null) && (GetType() == typeof(VPProject)))
                    {
                        OwnerProject = (VPProject)this;
                    }

                    foreach (var entry in ItemData.SubObjects)
                    {
                        // A sub object with the placeholder name "defaultproject" is renamed to
                        // this item's name before its item is created.
                        if (entry.Name.Equals(DefaultProjectName))
                            entry.Name = ItemData.Name;
                        SubItems.Add(CreateSubItem(entry));
                    }
                    
                }
            }
            finally
            {
                IsObjectChangeNotificationSuspended = false;
            }
        }

        /// <summary>
        /// Generische Anbindung der Base-Typen
        /// </summary>
        /// <remarks>siehe VPItemFactory.cs</remarks>
        /// <param name="subDataObject"></param>
        /// <returns>das instantiierte VPItem</returns>
        protected virtual VPItem CreateSubItem(IVPItemDataObject subDataObject)
        {
            return VPItemFactory.Instance.CreateItem(this, subDataObject, OwnerProject);
        }
        #endregion

        #region overrides of VPObject

        protected override void OnDispose()
        {
            // Notifications are switched off before the references are cleared so disposal raises
            // no change events.
            IsObjectChangeNotificationSuspended = true;

            _ownerItem = null;
            OwnerProject = null;
            ItemData?.Dispose();
            SubItems?.Dispose();
            base.OnDispose();
        }

        #endregion
        #region implementation of IVPItemOwner

        #region messages

        /// <summary>
        /// sendet Nachricht an alle SubItems
        /// </summary>
        /// <param name="messageId">Nachrichten Id</param>
        public virtual void SendMessageToAllSubItems(uint messageId)
        {
            // Children are handled first, so deleted sub objects are removed bottom-up.
            foreach (VPItem item in SubItems)
            {
                item.SendMessageToAllSubItems(messageId);
            }

            // add sub object to undo methods here
            if (messageId == EVPMessageId.IsSaved)
            {
                if (ItemData != null)
                {
                    // ReSharper disable once UnusedVariable
                    var status = ItemData.Status;
                    ItemData.Status = EVPItemStatus.AddUndo;

                    // if subobjects exist then remove those marked as deleted
                    if (ItemData.SubObjects?.Count > 0)
                    {
                        if (ItemData.SubObjects.Any(data => data.Status == EVPItemStatus.Deleted))
                        {
                            // ToList takes a copy so Remove does not change the collection while
                            // it is being enumerated.
                            foreach (var data in ItemData.SubObjects.Where(data => data.Status == EVPItemStatus.Deleted).ToList())
                            {
                                ItemData.SubObjects.Remove(data);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sendet eine Nachricht an das beinhaltende Objekt.
        /// </summary>
        /// <param name="messageId">Nachrichten Id</param>
        public void SendMessageToOwner(uint messageId)
        {
        }
        #endregion

        #region modification
        /// <summary>
        /// Prüft vor dem Einfügen eines Elements dessen Korrektheit.
        /// </summary>
        /// <param name="data">Das DataItem.</param>
        /// <returns>true, wenn Einfügen OK, false wenn nicht</returns>
        public virtual bool TestAddItem(IVPItemDataObject data)
        {
            return false;
        }
        
        /// <summary>
        /// Fügt ein neues DataItem, anhand der gegebenen Type, in dieses VPItem ein.
        /// </summary>
        /// <param name="data">Das DataItem.</param>
        /// <returns>Die Schnittstelle des eingefügten Projektelements oder des/der/den darin enthaltenen Elements/e </returns>
        public virtual IVPItem AddItem(IVPItemDataObject data)
        {
            return null;
        }

        /// <summary>
        /// Fügt ein neues DataItem, anhand der gegebenen Type, in dieses VPItem ein.
        /// </summary>
        /// <param name="data">Das DataItem.</param>
        /// <param name="name">der Name des hinzuzufügenden Elements</param>
        /// <returns>Die Schnittstelle des eingefügten Projektelements oder des/der/den darin enthaltenen Elements/e </returns>
        public virtual IVPItem AddItem(IVPItemDataObject data, string name)
        {
            return null;
        }
        #endregion
        #endregion
        
        #region implementation of IVPMessages
        
        public virtual void Close()
        {
            if (this is IVPCommandExecuter)
            {
                // Commands are unregistered before children close, so parents go first here;
                // RemoveCommandBindings does children first.
                VPBindingManager.Instance.ModelViewManager?.CommandManager.UnregisterCommands(this as IVPCommandExecuter);
            }
            foreach (VPItem child in SubItems)
            {
                child.Close();
            }
        }

        public virtual void RemoveCommandBindings()
        {
            // With no SubItems, this item's own commands are not unregistered either.
            if (SubItems != null)
            {
                foreach (VPItem child in SubItems)
                {
                    child.RemoveCommandBindings();
                }
                if (this is IVPCommandExecuter)
                {
                    VPBindingManager.Instance.ModelViewManager?.CommandManager.UnregisterCommands(this as IVPCommandExecuter);
                }
            }
        }
        #endregion

        public override bool IsObjectChangeNotificationSuspended
        {
            get
            {
                // A forced notification ignores both this item's and the project's suspension.
                if (IsObjectNotificationForce) return false;
                // Notifications count as suspended when either this item or its owning project
                // suspends them.
                return (OwnerProject == null || ReferenceEquals(OwnerProject, this)) ? base.IsObjectChangeNotificationSuspended : (base.IsObjectChangeNotificationSuspended || ((IVPItem)OwnerProject).IsObjectChangeNotificationSuspended);
            }
            protected set { base.IsObjectChangeNotificationSuspended = value; }
        }
        
        public virtual bool PrepareReportData(IVPItemDataObject clonedReportData)
        {
            bool success = true;

            foreach (VPItem entry in SubItems)
            {
                // Stops at the first sub item that fails; the rest are not prepared.
                success &= entry.PrepareReportData(clonedReportData);

                if (!success)
                    break;
            }

            return success;
        }
    }
}
