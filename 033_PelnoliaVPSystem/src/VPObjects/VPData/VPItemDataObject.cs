using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
using static Pelnolia.VPSystem.VPManagement.VPAccessorDataContext;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPData {
    /// <summary>
    /// Basisobjekt für alle Typen von Projektierungsobjekten
    /// </summary>
    public abstract class VPItemDataObject : IVPItemDataObject {
        protected internal VPItemDataContent ItemData;
        private VPItemDataDefinition _itemDefinitions;
        private VPItemDataConfiguration _itemConfigurations;

        private delegate void VPDisposeOwnerItemDelegate(IDisposable disposable);

        /// <summary>
        /// GUID des Projektierungsobjekt
        /// </summary>
        public abstract Guid DataGuid { get; set; }

        /// <summary>
        /// Datenbanklink des Projektierungsobjektes
        /// </summary>
        public abstract int DataLink { get; set; }

        /// <summary>
        /// Erstellt die Initialle Verbindung vom Datenobjekt zu der in Definitions/Configurations
        /// angegebenen Datenquelle aus. Intitialisert hierzu die Datenhalter. Zudem werden die
        /// Objekte die in \code SubObjects \endcode enthalten sind ebenfalls mittels \code Init \endcode
        /// initialisiert.
        /// Sollte - subObjectLevel \gt 0 - dann werden diese in dieser Reihnenfolge Rekursiv initialisiert.
        /// </summary>
        /// <param name="subObjectLevel">Gibt an, wie viele subobjekte ebenfalls initialisert werden sollen.
        /// Sie erfolgt einer breitensuche.</param>
        /// <returns></returns>
        public abstract bool Init(int subObjectLevel);

        /// <summary>
        /// Initialisert die Subdaten von ItemDataObject, wird beim Aufruf von Init(), Init(subObjectLevel) durchgeführt
        /// </summary>
        internal abstract void InitSubData(int subObjectLevel);

        /// <summary>
        /// Initialises the sub data over all levels: a negative level never counts down to 0.
        /// </summary>
        internal void InitSubData()
        {
            InitSubData(-1);
        }

        /// <summary>
        /// Name des Projektierungsobjektes
        /// </summary>
        public virtual string Name {
            get { return ItemData.GetValue("name"); }
            set { ItemData.SetValue("name", value); }
        }

        /// <summary>
        /// Bildstring des Projektierungsobjekt
        /// </summary>
        public virtual string Image {
            get { return ItemData.GetValue("icon"); }
            set { ItemData.SetValue("icon", value); }
        }

        /// <summary>
        /// Baselink des Projektierungsobjekt, typischerweise identisch mit Link bei
        /// Solution, Projekt, Ordner.
        /// Bei Bauteilen, Baugruppen und Elementen wird hier auf den Ordner referenziert
        /// </summary>
        public int BaseLink {
            set { ItemData.SetValue("base_link", value); }
            get { return ItemData.GetValue<int>("base_link"); }
        }

        /// <summary>
        /// GUID der verknüpften Entität des Projektierungsobjekt.
        /// Bedeutung je nach Objektklasse des Projektierungsobjektes:
        /// Bauteil, Baugruppe, Element: Gerätearchivelement
        /// Mapping: Leiste: Leiste | Klemme: Gerätearchivelement | ZE: ZE im Ordner Hardware
        /// </summary>
        public virtual Guid OwnerId {
            set { ItemData.SetValue("ownerid", value); }
            get { return ItemData.GetGuidValue("ownerid"); }
        }

        /// <summary>
        /// Datenbanklink des owner-Projektierungsobjekt.
        /// Bedeutung je nach Objektklasse des Projektierungsobjektes:
        /// Bauteil, Baugruppe, Element: Gerätearchivelement
        /// Mapping: Leiste: Leiste | Klemme: Gerätearchivelement | ZE: ZE im Ordner Hardware
        /// </summary>
        public virtual int OwnerLink {
            set { ItemData.SetValue("ownerlink", value); }
            get { return ItemData.GetValue<int>("ownerlink"); }
        }

        /// <summary>
        /// GUID des paren-Projektierungsobjekt.
        /// Bedeutung je nach Objektklasse des Projektierungsobjektes:
        /// Bauteil: immer Projekt
        /// </summary>
        public Guid ParentId {
            set { ItemData.SetValue("parentid", value); }
            get { return ItemData.GetGuidValue("parentid"); }
        }

        /// <summary>
        /// Parent-Datenbanklink des Projektierungsobjekt
        /// </summary>
        public int ParentLink {
            get { return ItemData.GetValue<int>("parentlink"); }
            set { ItemData.SetValue("parentlink", value); }
        }

        /// <summary>
        /// TemplateLink des Projektierungsobjekt
        /// </summary>
        public int TemplateItemLink { get; set; }

        /// <summary>
        /// Datenbanklink der aktuellen Template-Baugruppe
        /// </summary>
        public int DataTemplateLink {
            set { ItemData.SetValue("template_link", value); }
            get { return ItemData.GetValue<int>("template_link"); }
        }

        /// <summary>
        /// GUID der aktuellen Template-Baugruppe
        /// </summary>
        public Guid DataTemplateGuid {
            get { return ItemData.GetGuidValue("template_id"); }
            set { ItemData.SetValue("template_id", value); }
        }

        /// <summary>
        /// Template Gruppen ID des Projektierungsobjekt
        /// </summary>
        public Guid DataTemplateGroupId {
            get { return ItemData.GetGuidValue("template_group_id"); }
            set { ItemData.SetValue("template_group_id", value); }
        }

        /// <summary>
        /// Das Projektierungsobjekt, welche dieses Objekt beinhaltet.
        /// </summary>
        public object OwnerItem { get; set; }

        /// <summary>
        /// Das Vorgängerelementobjekt (Parent-Element) des aktuellen Projektierungsobjektes.
        /// </summary>
        public virtual IVPItemDataObject Parent { get; set; }

        /// <summary>
        /// Objektklasse des Projektierungsobjektes.
        /// Mögliche Werte : Solution, Project, Device, Component, Modul, Element
        /// </summary>
        public VPItemClassAttribute ItemClass { get; private set; }

        /// <summary>
        /// Basistyp des Projektierungsobjektes.
        /// Mögliche Werte : projectSolution, project, hardware, hicDevice, hicComponent, hicModul, hicElement
        /// </summary>
        public VPItemBaseTypeAttribute ItemBaseType { get; private set; }

        /// <summary>
        /// Typ des Projektierungsobjektes.
        /// Mögliche Werte : projectSolution, project, hardware, hicDevice, hicComponent, hicModul, hicElement
        /// </summary>
        public VPItemTypeAttribute ItemType { get; private set; }

        /// <summary>
        /// Kategorie des Projektierungsobjektes, die Unterteilung erfolgt u.a. nach Ein-Ausgängen, Oberflächengeometrie etc.
        /// </summary>
        public VPItemCategoryAttribute ItemCategory { get; private set; }

        /// <summary>
        /// Profilgruppe des Projektierungsobjektes, vorrangig auf Modul genutzt
        /// </summary>
        public VPItemGroupAttribute ItemGroup { get; private set; }

        /// <summary>
        /// Freies Sortierungsfeld des Projektierungsobjektes
        /// </summary>
        public VPItemSortAttribute ItemSort { get; private set; }

        /// <summary>
        /// Liste der untergeordneten Projektierungsobjekte
        /// </summary>
        public ObservableCollection<IVPItemDataObject> SubObjects { get; private set; }

        /// <summary>
        /// Gibt an, ob das Gerät einen CPU ist, sodass es in der Boost-Strapp-Konfigruation anmelden lässt.
        /// </summary>
        public bool HasCpu {
            get { return SubObjects.Any(item => item.ItemClass.Value == "component" && item.ItemCategory.Value == "cpuComponent"); }
        }

        private EVPItemStatus _status = EVPItemStatus.Initial;

        /// <summary>
        /// Status des Projektierungsobjektes, Mögliche Werte:
        ///  +----+--------+-----------------------+
        ///  | 1  | Init   | Nicht initialisiert   |
        ///  | 2  | Ok     | Daten Ok              |
        ///  | 3  | Check  | Prüfung in Arbeit     |
        ///  | 4  | New    | Neu erstellt          |
        ///  | 5  | Change | im Bearbeitung        |
        ///  | 6  | Del    | zum Löschen markiert  |
        ///  +----+--------+-----------------------+
        /// </summary>
        public virtual EVPItemStatus Status {
            get { return _status; }
            set {
                // Once the status is Deleted or Ok, every later assignment is ignored here, so
                // leaving those states goes only through InternalInitialize or Reset, which write
                // _status directly.
                if (_status == EVPItemStatus.Deleted || _status == EVPItemStatus.Ok) {
                    return;
                }

                if (Equals(_status, value)) {
                    return;
                }

                // A New object stays New when it is edited, so it is still saved as an insert with
                // the fresh ids from SetDataObjectContentAsNew rather than as an update.
                if (_status == EVPItemStatus.New && value == EVPItemStatus.Modifying) {
                    return;
                }

                // The first real status change loads the data, but InternalInitialize ends in
                // Reset, which leaves _status at Revised before the new value is written below.
                if (_status == EVPItemStatus.Initial && value != EVPItemStatus.Initial) {
                    Init();
                }

                _status = value;

                switch (_status) {
                    // Revised and New go down to Definitions, Configurations and the sub-objects.
                    // Every other state goes up to the owner and the parent instead.
                    case EVPItemStatus.Revised:
                        SetSubDataStatus(EVPItemStatus.Revised);
                        break;
                    case EVPItemStatus.New:
                        SetSubDataStatus(EVPItemStatus.New);
                        break;
                    default:
                        // Only an owner or parent that is Revised is raised to Modifying, so a New
                        // or Deleted ancestor keeps its stronger state. Because the parent's own
                        // setter runs, the change keeps climbing to the root.
                        if (_status != EVPItemStatus.Revised && _status != EVPItemStatus.Ok && _status != EVPItemStatus.Initial) {
                            var parent = OwnerItem as VPItemDataObject;
                            if (parent != null && parent.Status == EVPItemStatus.Revised) {
                                parent.Status = EVPItemStatus.Modifying;
                            }

                            if (Parent != null && Parent.Status == EVPItemStatus.Revised) {
                                Parent.Status = EVPItemStatus.Modifying;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Liefert oder setzt den Datenzugang des Projektierungsobjektes.
        /// </summary>
        public IVPDataAccessor Accessor { get; set; }

        /// <summary>
        /// Liefert oder setzt den Datenverwalter des Projektierungsobjektes. Dieser ist verantwortlich für das
        /// CRUD zum entsprechenden Datenbackend.
        /// </summary>
        public IVPDataManagement DataManager { get; set; }

        /// <summary>
        /// Die aktuell verwendeten Daten des Projektierungsobjektes
        /// </summary>
        public virtual VPItemDataContent Data {
            get {
                // Reading Data, Definitions or Configurations while the object is still Initial
                // loads it first. So even a getter can reach the data backend through
                // DataManager.LoadObject.
                if (Status == EVPItemStatus.Initial) {
                    Init();
                }

                return ItemData;
            }
            set { ItemData = value; }
        }

        /// <summary>
        /// Daten des Projektierungsobjektes welche auf dem Projektierungssystem laufen und zur Projektierung relevant sind.
        /// </summary>
        public virtual VPItemDataDefinition Definitions {
            get {
                if (Status == EVPItemStatus.Initial) {
                    Init();
                }

                return _itemDefinitions;
            }
        }

        /// <summary>
        /// Projektierungsdaten welche auf das Engineering-Zielsystem geladen werden sollen.
        /// </summary>
        public virtual VPItemDataConfiguration Configurations {
            get {
                if (Status == EVPItemStatus.Initial) {
                    Init();
                }

                return _itemConfigurations;
            }
        }

        /// <summary>
        /// Ergänzende Projektierungsobjektdaten, welche nicht in direkter Verbindung zu den Projektierungsdaten stehen.
        /// </summary>
        public object Tag { get; set; }

        #region Helper Zugriff

        /// <summary>
        /// Zu diesem Projektierungsobjekt gehörendes Ui-Objekt der Ansicht.
        /// </summary>
        protected IVPItemUIOwner ItemUiOwner => OwnerItem as IVPItemUIOwner;

        /// <summary>
        /// Gibt an ob das Projektierungsobjekt in irgend eine Form verändert wurde.
        /// </summary>
        protected bool IsChanged => Status == EVPItemStatus.New || Status == EVPItemStatus.Modifying || Status == EVPItemStatus.Deleted;

        /// <summary>
        /// Erstellt ein VP-ItemDataObjekt
        /// </summary>
        protected VPItemDataObject() {
            Initialize();
        }

        /// <summary>
        /// Erstellt ein VP-ItemDataObjekt
        /// </summary>
        /// <param name="manager">Der Datenverwalter des Projektierungsobjekt</param>
        /// <param name="accessor">Der Datenzugang des Projektierungsobjekt</param>
        /// <param name="id">Der Link des Projektierungsobjekt</param>
        protected VPItemDataObject(IVPDataManagement manager, IVPDataAccessor accessor, int id) {
            // DataManager and Accessor are assigned before Initialize, because the
            // VPItemDataContent, VPItemDataDefinition and VPItemDataConfiguration built there
            // receive this object as their owner.
            DataManager = manager;
            Accessor = accessor;

            Initialize();

            //id = no guid
            ItemData.SetValue("link", id);
        }

        /// <summary>
        /// Erstellt ein VP-ItemDataObjekt
        /// </summary>
        /// <param name="manager">Der Datenverwalter des Projektierungsobjekt</param>
        /// <param name="accessor">Der Datenzugang des Projektierungsobjekt</param>
        /// <param name="id">Die GUID des Projektierungsobjekt</param>
        protected VPItemDataObject(IVPDataManagement manager, IVPDataAccessor accessor, Guid id) {
            DataManager = manager;
            Accessor = accessor;

            Initialize();

            ItemData.SetValue("id", id);
        }

        /// <summary>
        /// Initialisert das Projektierungsobjekt
        /// </summary>
        private void Initialize() {
            // All six attribute holders start with an empty value, so ItemClass and the others are
            // never null before InitObjectAttribut runs. Comparisons such as the one in HasCpu
            // therefore work on an object that has not been loaded.
            ItemData = new VPItemDataContent(this);
            _itemDefinitions = new VPItemDataDefinition(this);
            _itemConfigurations = new VPItemDataConfiguration(this);
            SubObjects = new ObservableCollection<IVPItemDataObject>();

            ItemClass = VPItemClassAttribute.CreateValue(string.Empty);
            ItemBaseType = VPItemBaseTypeAttribute.CreateValue(string.Empty);
            ItemType = VPItemTypeAttribute.CreateValue(string.Empty);
            ItemCategory = VPItemCategoryAttribute.CreateValue(string.Empty);
            ItemGroup = VPItemGroupAttribute.CreateValue(string.Empty);
            ItemSort = VPItemSortAttribute.CreateValue(string.Empty);
        }

        /// <summary>
        /// Setzt den Accessor Rekursiv für das Objekt und seine Subobjekte.
        /// </summary>
        /// <param name="accessor">Der Datenzugang, welcher gesetzt werden soll.</param>
        public void SetAccessorRecursive(IVPDataAccessor accessor) {
            Accessor = accessor;

            // A null accessor is passed on to the sub-objects as it is. Only the object itself is
            // set when it has no SubObjects collection.
            if (SubObjects == null) {
                return;
            }

            SubObjects.ForEach(so => so.SetAccessorRecursive(accessor));
        }

        /// <summary>
        /// Setzt den Status für alle Subobjekte
        /// </summary>
        /// <param name="status">Der Status, welcher gesetzt werden soll</param>
        private void SetSubDataStatus(EVPItemStatus status) {
            // Going through the Definitions and Configurations getters can start Init on an object
            // that is still Initial.
            Definitions.Status = status;
            Configurations.Status = status;

            // Sub-objects that are Initial, Ok or Deleted are skipped. The first two would ignore
            // or reload anyway, and a deleted child must not be turned back into New or Revised.
            foreach (
                var subParameter in
                    SubObjects.Where(
                        sub =>
                            sub.Status != EVPItemStatus.Initial && sub.Status != EVPItemStatus.Ok &&
                            sub.Status != EVPItemStatus.Deleted)) {
                subParameter.Status = status;
            }

            // This runs after the children have been set, so each New child has already taken its
            // own new ids before the parent takes new ones.
            if (status == EVPItemStatus.New) {
                SetDataObjectContentAsNew();
            }
        }

        /// <summary>
        /// Setzt die DataObjectContent-Items, wenn neuvergabe einer ID nötig ist.
        /// </summary>
        private void SetDataObjectContentAsNew() {
            // Marking the object as New gives it a fresh GUID and link -1 and drops its resource
            // reference. The same is done for every nested data content, so a later save inserts
            // new rows instead of overwriting the source.
            DataGuid = Guid.NewGuid();
            DataLink = -1;
            Data.SetValue("ressourcenId", Guid.Empty);
            Data.SetValue("ressourcenLink", 0);

            foreach (var dataContent in Data.Attributs.Data) {
                dataContent.Value.SetValue("id", Guid.NewGuid());
                dataContent.Value.SetValue("link", -1);
                dataContent.Value.SetValue("ressourcenId", Guid.Empty);
                dataContent.Value.SetValue("ressourcenLink", 0);
            }
        }

        /// <summary>
        /// Setzt das Projektierungsobjekt in seinen Ausgangszustand zurück.
        /// </summary>
        protected void Reset() {
            // An object that was never loaded stays Initial, so the next access still loads it
            // instead of showing it as unchanged.
            if (_status == EVPItemStatus.Initial) {
                return;
            }

            // Setting the field directly skips the Status setter, so the reset does not spread to
            // parents or children and does not start Init.
            _status = EVPItemStatus.Revised;

            if (ItemUiOwner != null && ItemUiOwner.ItemUI != null && ItemUiOwner.ItemUI.IsItemInfo) {
                ItemUiOwner.ResetObjectStatus();
            }
        }

        /// <summary>
        /// Speichert die Subobjekte dieses Datenobjektes.
        /// </summary>
        /// <returns>Gibt bei Erfolg \code true \endcode sonst \code false \endonce zurück</returns>
        protected virtual bool SaveChilds() {
            // FirstOrDefault stops at the first sub-object whose save fails, so the sub-objects
            // after it are not saved at all. Its accessor exception is copied to this object's
            // accessor.
            var wrongSubobject = SubObjects.Where(subObject => !subObject.SaveFromStrategy()).FirstOrDefault();
            if (wrongSubobject == null) {
                return true;
            }

            Accessor.AccessorException = wrongSubobject.Accessor.AccessorException;

            if (ItemUiOwner != null) {
                ItemUiOwner.SetObjectSaveFailed(wrongSubobject.Accessor.AccessorException);
            }

            return false;
        }

        /// <summary>
        /// Clont untergeordnetes Projektierungobjekt
        /// </summary>
        /// <param name="targetDataContext"></param>
        /// <param name="thisClone"></param>
        /// <param name="subSourceItem"></param>
        /// <param name="changeDatacontextSubitems"></param>
        private static void CloneSubItem(EVPDataSourceBaseContext targetDataContext, VPItemDataObject thisClone, IVPItemDataObject subSourceItem, bool changeDatacontextSubitems) {
            // If changeDatacontextSubitems is false, each child keeps its own context. The switch
            // below still uses targetDataContext to decide how the clone is attached.
            var changedContext = changeDatacontextSubitems ? targetDataContext : subSourceItem.Accessor.Context;
            var cloneSubObj = subSourceItem.Clone(changedContext, changeDatacontextSubitems);

            switch (targetDataContext) {
                // In item and element contexts the sub-clone shares the owner of the parent clone
                // and refers to it as Parent. In module, component and template contexts the
                // parent clone becomes its owner.
                case EVPDataSourceBaseContext.Item:
                case EVPDataSourceBaseContext.ElementGroup:
                case EVPDataSourceBaseContext.Element:
                case EVPDataSourceBaseContext.ItemSolution:
                case EVPDataSourceBaseContext.ItemProject:
                case EVPDataSourceBaseContext.ParentItem:
                case EVPDataSourceBaseContext.ElementTemplate:
                    cloneSubObj.OwnerItem = thisClone.OwnerItem;
                    cloneSubObj.Parent = thisClone;
                    break;

                case EVPDataSourceBaseContext.Modul:
                case EVPDataSourceBaseContext.Component:
                case EVPDataSourceBaseContext.Template:
                case EVPDataSourceBaseContext.TemplateItem:
                case EVPDataSourceBaseContext.DeviceTemplate:
                case EVPDataSourceBaseContext.ComponentTemplate:
                    cloneSubObj.OwnerItem = thisClone;
                    break;
            }

            thisClone.SubObjects.Add(cloneSubObj);
        }
        #endregion

        /// <summary>
        /// Initialisert ein VP-Projektierungsobjekt mit den vom Datenzugang abhängigen Informationen
        /// </summary>
        /// <returns>Gibt bei Erfolg \code true \endcode sonst \code false \endonce zurück</returns>
        public virtual bool Init() {
            return InternalInitialize();
        }

        /// <summary>
        /// Initialisiert ein VP-Projektierungsobjekt.
        /// </summary>
        /// <returns></returns>
        protected virtual bool InternalInitialize() {
            // The status is set to Ok before loading. The Status setter then ignores any writes
            // made during LoadObject, so loading cannot mark the object as changed.
            _status = EVPItemStatus.Ok;

            if (DataManager != null && Accessor != null) {
                DataManager.LoadObject(this);

                // An icon set in the definitions overrides the stored icon. An empty or missing
                // one leaves the stored icon as it is.
                if (!string.IsNullOrEmpty(Definitions.GetValue("icon", "value"))) {
                    Image = Definitions.GetValue("icon", "value");
                }

                InitObjectAttribut();
            }

            // Reset turns Ok into Revised, which is the state a freshly loaded and unchanged
            // object has.
            Reset();
            return true;
        }

        /// <summary>
        /// Speicherung des VP-Projektierungsobjektes in den gewählten Datenquelle.
        /// </summary>
        /// <returns>true bei Erfolg - false bei Fehlschlag</returns>
        [Obsolete("Use save over strategy provider!")]
        public virtual bool Save() {
            // An unchanged object (Revised or Initial) counts as saved even without a backend. A
            // New, Modifying or Deleted object fails when DataManager or Accessor is missing.
            var result = Status == EVPItemStatus.Revised || Status == EVPItemStatus.Initial;

            if (DataManager == null || Accessor == null) return result;

            var transactionUsedBefore = false;
            try
            {
                // A transaction is opened only when none is running. Only that outer call commits
                // or rolls back, so nested saves of sub-objects share one transaction.
                if (!Accessor.DataSource.IsTransactionUsed())
                {
                    transactionUsedBefore = Accessor.DataSource.BeginTransaction();
                }

                var itemChanged = Status == EVPItemStatus.New || Status == EVPItemStatus.Modifying;
                var itemDeleting = Status == EVPItemStatus.Deleted;
                if (itemChanged || itemDeleting)
                {
                    // Status haben sich evtl. geändert
                    InitObjectAttribut();

                    // Daten speichern
                    result = DataManager.SaveObject(Accessor, this);
                }

                // After the own row fails, the children are not saved. After a delete they are
                // only dropped from memory.
                if (!result)
                {
                    if (ItemUiOwner != null)
                    {
                        ItemUiOwner.SetObjectSaveFailed(Accessor.AccessorException);
                    }
                }
                else if (itemDeleting)
                {
                    SubObjects.Clear();
                }
                else
                {
                    // Subobjekte speichern
                    result = SaveChilds();
                }
            }
            finally
            {
                // Any accessor exception forces a rollback and a false result, even when every
                // SaveObject call returned true.
                if (transactionUsedBefore && Accessor.DataSource.IsTransactionUsed())
                {
                    if (result && ReferenceEquals(Accessor.AccessorException, null))
                    {
                        Accessor.DataSource.CommitTransaction();
                    }
                    else
                    {
                        Accessor.DataSource.RollbackTransaction();
                        result = false;
                    }
                }
            }

            return result;
        }

        public virtual bool SaveFromStrategy() {
            // Unlike Save, a missing DataManager or Accessor always gives false here, even for an
            // unchanged object. No transaction is opened, so the caller must handle one.
            var result = Status == EVPItemStatus.Revised || Status == EVPItemStatus.Initial;

            if (DataManager == null || Accessor == null) {
                return false;
            }

            try {
                var itemChanged = Status == EVPItemStatus.New || Status == EVPItemStatus.Modifying;
                var itemDeleting = Status == EVPItemStatus.Deleted;
                var itemNew = Status == EVPItemStatus.New;

                // The attributes are rebuilt from ItemData before writing, because class, type and
                // category may have changed in the data since the load.
                if (itemChanged || itemDeleting) {
                    // Status haben sich evtl. geändert
                    InitObjectAttribut();

                    // Daten speichern
                    result = DataManager.SaveObject(Accessor, this);
                }

                if (!result) {
                    if (ItemUiOwner != null) {
                        ItemUiOwner.SetObjectSaveFailed(Accessor.AccessorException);
                    }
                } else if (itemDeleting) {
                    // Before the children are dropped, command bindings are removed from owners
                    // that are VPObject and not yet disposed.
                    foreach (var child in SubObjects) {
                        var vpChild = child.OwnerItem as VPObject;

                        if (vpChild != null && !vpChild.IsDisposed) {
                            vpChild.RemoveCommandBinding(child.OwnerItem as IVPObject);
                        }
                    }

                    SubObjects.Clear();
                } else if (itemNew) {
                    // Subobjekte speichern
                    result = SaveChilds();
                }

                return result;
            } catch (VPSystemException exception) {
                if (ItemUiOwner != null) {
                    ItemUiOwner.SetObjectSaveFailed(exception);
                }
            }

            return false;
        }

        /// <summary>
        /// Lädt rekursiv das Projektierungsobjekt erneut aus der verwendeten Datenquelle.
        /// </summary>
        public virtual void ReLoad() {
            // Deleted children are copied into a list first, because SubObjects is changed while
            // the list is walked.
            var deleteList = SubObjects.Where(sub => sub.Status == EVPItemStatus.Deleted).ToList();

            if (deleteList.Any()) {
                foreach (var s in deleteList) {
                    SubObjects.Remove(s);

                    var ownerItemDisposable = s.OwnerItem as IDisposable;
                    // An owner that is an IVPItem is not disposed here. Any other disposable owner
                    // of a removed child is disposed.
                    if (!(s.OwnerItem is IVPItem) && ownerItemDisposable != null) {
                        DisposeOwnerItem(ownerItemDisposable);
                    }
                }
            }

            foreach (var subObj in SubObjects) {
                subObj.ReLoad();
            }

            // ReLoad does not reload data from the backend. It drops deleted children, recurses
            // into the rest and resets the status to Revised from the leaves up.
            Reset();
        }

        private void DisposeOwnerItem(IDisposable disposable) {
            // If there is no main UI container, the owner is not disposed at all.
            if (VPBindingManager.Instance.ModelViewManager != null && VPBindingManager.Instance.ModelViewManager.ModelOwner != null &&
                VPBindingManager.Instance.ModelViewManager.ModelOwner.MainUiContainer != null) {
                // Disposing has to happen on the UI thread of the main container. Calls from other
                // threads are sent there with a blocking Invoke, which calls this method again.
                if (VPBindingManager.Instance.ModelViewManager.ModelOwner.MainUiContainer.Dispatcher.CheckAccess()) {
                    disposable.Dispose();
                } else {
                    VPBindingManager.Instance.ModelViewManager.ModelOwner.MainUiContainer.Dispatcher.Invoke(new VPDisposeOwnerItemDelegate(DisposeOwnerItem), disposable);
                }
            }
        }

        /// <summary>
        /// Initalisiert die Objektspezifischen Attribute, welche die Daten der Datenquellen zusammenfügen um ein Objekt SAP spezifisch abzubilden.
        /// </summary>
        public void InitObjectAttribut() {
            if (Accessor == null) {
                return;
            }

            // Solution and project contexts use fixed class and type values. The other contexts
            // read them from the stored columns. Contexts not listed, such as TemplateItem,
            // DeviceTemplate and ParentItem, leave the previous attribute values unchanged.
            switch (Accessor.Context) {
                case EVPDataSourceBaseContext.ItemSolution:
                    ItemClass.Value = "item";
                    ItemBaseType.Value = "projectSolution";
                    ItemType.Value = "projectSolution";
                    ItemCategory.Value = string.Empty;
                    ItemGroup.Value = string.Empty;
                    ItemSort.Value = ItemData.GetValue("sort");
                    break;

                case EVPDataSourceBaseContext.ItemProject:
                    ItemClass.Value = "item";
                    ItemBaseType.Value = "project";
                    ItemType.Value = "project";
                    ItemCategory.Value = string.Empty;
                    ItemGroup.Value = string.Empty;
                    ItemSort.Value = ItemData.GetValue("sort");
                    break;

                case EVPDataSourceBaseContext.Item:
                    ItemClass.Value = "item";
                    ItemBaseType.Value = ItemData.GetValue("basetype");
                    ItemType.Value = ItemData.GetValue("type");
                    ItemCategory.Value = ItemData.GetValue("category");
                    ItemGroup.Value = ItemData.GetValue("group");
                    ItemSort.Value = ItemData.GetValue("sort");
                    break;

                case EVPDataSourceBaseContext.Modul:
                case EVPDataSourceBaseContext.Component:
                case EVPDataSourceBaseContext.ComponentTemplate:
                    ItemClass.Value = ItemData.GetValue("class");
                    ItemBaseType.Value = ItemData.GetValue("basetype");
                    ItemType.Value = ItemData.GetValue("type");
                    ItemCategory.Value = ItemData.GetValue("category");
                    ItemGroup.Value = ItemData.GetValue("group");
                    ItemSort.Value = ItemData.GetValue("sort");
                    break;

                case EVPDataSourceBaseContext.ElementGroup:
                    ItemClass.Value = "elementgruppe";
                    ItemBaseType.Value = ItemData.GetValue("basetype");
                    ItemType.Value = ItemData.GetValue("type");
                    ItemCategory.Value = ItemData.GetValue("category");
                    ItemGroup.Value = ItemData.GetValue("group");
                    ItemSort.Value = ItemData.GetValue("sort");
                    break;

                case EVPDataSourceBaseContext.Element:
                case EVPDataSourceBaseContext.ElementTemplate:
                    ItemClass.Value = "element";
                    ItemBaseType.Value = ItemData.GetValue("basetype");
                    ItemType.Value = ItemData.GetValue("type");
                    ItemCategory.Value = ItemData.GetValue("category");
                    ItemGroup.Value = ItemData.GetValue("group");
                    ItemSort.Value = ItemData.GetValue("sort");
                    break;

                case EVPDataSourceBaseContext.Template:
                    ItemClass.Value = "device";
                    ItemBaseType.Value = ItemData.GetValue("basetype");
                    ItemType.Value = ItemData.GetValue("type");
                    ItemCategory.Value = ItemData.GetValue("category");
                    ItemGroup.Value = ItemData.GetValue("group");
                    ItemSort.Value = ItemData.GetValue("sort");
                    break;
            }
        }

        #region CheckDelete

        internal VPItemDataObject GetParent(Guid parentId) {
            // An object matches on its own GUID or on its template GUID. Children are searched
            // depth-first, and the first match in SubObjects order is returned.
            if (parentId == DataGuid || parentId == DataTemplateGuid) {
                return this;
            }

            // Guid.Empty is never searched in the children. It can only match this object itself,
            // if this object has an empty DataGuid or template GUID.
            if (parentId != Guid.Empty) {
                foreach (var dataObject in SubObjects.OfType<VPItemDataObject>()) {
                    if (parentId == dataObject.DataGuid || parentId == dataObject.DataTemplateGuid) {
                        return dataObject;
                    }

                    var parent = dataObject.GetParent(parentId);
                    if (parent != null)
                    {
                        return parent;
                    }
                }
            }

            return null;
        }

        public string GetObjectPath() {
            // Any exception while building the path, for example from a parent higher up the
            // chain, gives an empty string for the whole path.
            try {
                if (Parent!= null && ItemType != null)
                {
                    return $"{Parent.GetObjectPath()}.[{ItemType.Value}]";
                }

                return $"[{(ItemType != null ? ItemType.Value : Name)}]";
            } catch (Exception) {
                return string.Empty;
            }
        }
        #endregion

        #region Clone

        public virtual VPItemDataObject Clone(EVPDataSourceBaseContext targetDataContext, bool changeDatacontextSubitems = true) {
            // The clone keeps the source DataGuid and gets a new accessor from the same data
            // source for the target context. New ids are given only if the clone is later set to
            // New.
            var thisClone = VPItemDataObjectFactory.Instance.CreateDataObject(DataManager, Accessor.DataSource.CreateAccessor(targetDataContext), DataGuid);

            // Only devices and the listed module component types share the source owner. Other
            // clones get an owner only when they are attached as a sub-item.
            if (ItemClass.Value == "device" || (ItemClass.Value == "component" && (ItemType.Value == "moduleGsdml" || ItemType.Value == "optionModuleIo" || ItemType.Value == "moduleEsi" || ItemType.Value == "moduleGsd"))) {
                thisClone.OwnerItem = OwnerItem;
            }

            // The owners are set before the contents are copied into the clone's holders, so the
            // copied values belong to the clone and not to the source.
            thisClone.Data.Owner = thisClone;
            thisClone.Data = Data.Clone(thisClone.Data);
            thisClone.InitObjectAttribut();

            thisClone.Definitions.Owner = thisClone;
            Definitions.Clone(thisClone.Definitions);

            thisClone.Configurations.Owner = thisClone;
            Configurations.Clone(thisClone.Configurations);

            // Only the Deleted state is carried over. The clone's other status comes from its own
            // creation and the lazy Init in its getters.
            if (Status == EVPItemStatus.Deleted) {
                thisClone.Status = EVPItemStatus.Deleted;
            }

            // ToList takes a snapshot, so a change to SubObjects during the recursive cloning does
            // not break the loop.
            foreach (var source in SubObjects.ToList()) {
                CloneSubItem(targetDataContext, thisClone, source, changeDatacontextSubitems);
            }

            return thisClone;
        }

        /// <summary>
        /// Klont das Projektierungsobjekt.
        /// </summary>
        /// <returns></returns>
        public virtual VPItemDataObject Clone() {
            // The clone stays in its current context, and its sub-items keep their own contexts.
            return Clone(Accessor.Context, false);
        }

        #endregion

        /// <summary>
        ///   Erstellt für ein Projektierungsobjekt von einem Typ auf einen anderen Typ
        /// </summary>
        /// <param name="newDataSource">Datenquelle, in die geschaltet werden soll</param>
        /// <returns> - false, wenn der Datenbackend-Wechsel nicht erstellt werden kann, true wenn erstellt</returns>
        public bool DataSourceChange(EVPBindingType newDataSource) {
            return DataSourceChange(Accessor.DataSource.ConnectorBase, newDataSource);
        }

        /// <summary>
        ///   Wechselt das Datenbackend des Projektierungsobjekt, es wird ein neuer Accessor erzeugt.
        /// </summary>
        /// <param name="connectorId">Id des Endpunkts in der Projektdatenbank, indem das Projektierungsobjekt liegt</param>
        /// <param name="newDataSource">Datenquelle, in die geschaltet werden soll</param>
        /// <returns> - false, wenn der Datenbackend-Wechsel nicht erstellt werden kann, true wenn erstellt</returns>
        public bool DataSourceChange(Guid connectorId, EVPBindingType newDataSource) {
            var isConnected = Accessor.DataSource.TypeOfBinding == newDataSource;

            // Nothing happens on this level if the object already uses the requested binding. The
            // sub-objects are still checked below.
            if (Accessor.DataSource.TypeOfBinding != newDataSource) {
                // An object that was never loaded is loaded from its current backend first.
                if (Status == EVPItemStatus.Initial) {
                    Init();
                }

                var oldContext = Accessor.Context;
                Accessor = DataManager.GetAccessor(connectorId, newDataSource);
                Accessor.Context = oldContext;

                // Switching to project management turns template contexts into their project
                // contexts and clears the template references, so the object no longer points to a
                // template.
                if (newDataSource == EVPBindingType.Projectmanagement) {
                    switch (oldContext) {
                        case EVPDataSourceBaseContext.Template:
                        case EVPDataSourceBaseContext.TemplateItem:
                        case EVPDataSourceBaseContext.DeviceTemplate:
                            Accessor.Context = EVPDataSourceBaseContext.Modul;
                            break;

                        case EVPDataSourceBaseContext.ComponentTemplate:
                            Accessor.Context = EVPDataSourceBaseContext.Component;
                            break;

                        case EVPDataSourceBaseContext.ElementTemplate:
                            Accessor.Context = EVPDataSourceBaseContext.Element;
                            break;
                    }

                    DataTemplateGroupId = Guid.Empty;
                    DataTemplateGuid = Guid.Empty;
                    DataTemplateLink = 0;
                }

                // After the switch the object counts as New. Its ids are given again and its
                // children are marked New too, so the next save inserts everything into the new
                // backend.
                Status = EVPItemStatus.New;

                isConnected = Accessor.DataSource.TypeOfBinding == newDataSource;
            }

            if (SubObjects.Count > 0) {
                // Any strips off the switch at the first child that fails, and the children after
                // it are not switched. Null children are skipped.
                isConnected = !SubObjects.Any(subObject => subObject != null && !subObject.DataSourceChange(connectorId, newDataSource)) && Accessor.DataSource.TypeOfBinding == newDataSource;
            }

            return isConnected;
        }

        /// <summary>
        /// Validiert die untergeordneten Projektierungsobjekte.
        /// Wird die SubObject-Collection nach einer Änderung aufgefordert.
        /// </summary>
        /// <typeparam name="TObjectType"></typeparam>
        /// <param name="sourceList">Liste der untergeordneten Projektierungsobjekte</param>
        /// <returns></returns>
        public bool Validate<TObjectType>(IEnumerable<TObjectType> sourceList) where TObjectType : VPItem {
            // Objects with the codeUnit category do not pass the New status on to their
            // sub-objects here.
            if (Status == EVPItemStatus.New && !Equals(ItemCategory.Value, "codeUnit")) {
                SetSubDataStatus(Status);
            }

            // A source whose ItemData is already in SubObjects, found by Equals, is not added
            // again, so calling this more than once gives no duplicates.
            foreach (var sourceObj in sourceList.Where(sourceObj => sourceObj != null && !SubObjects.Any(subObject => Equals(sourceObj.ItemData, subObject)))) {
                SubObjects.Add(sourceObj.ItemData as VPItemDataObject);
            }

            return true;
        }

        /// <summary>
        /// Liefert den geänderten Projektierungsobjekte
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<IVPItemDataObject> Changes() {
            // A New or Deleted object is returned alone. Its children are saved or dropped with
            // it, so they are not listed on their own.
            if (Status == EVPItemStatus.New || Status == EVPItemStatus.Modifying || Status == EVPItemStatus.Deleted) {
                yield return this;
            }

            if (Status != EVPItemStatus.New && Status != EVPItemStatus.Deleted) {
                foreach (var clone in SubObjects.SelectMany(subObject => subObject.Changes())) {
                    yield return clone;
                }
            }
        }

        /// <summary>
        /// Liefert den geänderten und nicht geänderten Projektierungsobjekte
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<IVPItemDataObject> UnionOfChilds() {
            yield return this;

            foreach (var clone in SubObjects.SelectMany(subObject => subObject.UnionOfChilds())) {
                yield return clone;
            }
        }

        /// <summary>
        /// Ermittelt die Anzahl aller Untergeordneten Projektierungsobjekte
        /// </summary>
        /// <returns></returns>
        public int CountOfAllChilds()
        {
            // The count includes this object, so a leaf returns 1 and a parent with two leaf
            // children returns 3.
            return SubObjects.Sum(subObject => subObject.CountOfAllChilds()) + 1;
        }

        /// <summary>
        /// Entfernt ggf. verbundene Referenzen und setzt somit das
        /// Projektierungsobjekts im Speicher wieder frei.
        /// </summary>
        public void Dispose() {
            // The references are cleared before the contents are disposed, so child objects that
            // go through Parent or OwnerItem during disposal no longer reach this object.
            OwnerItem = null;
            Parent = null;
            DataManager = null;
            Accessor = null;

            // Data is read before the Status getter can call Init, but Accessor is already null at
            // that point, so the lazy Init of an Initial object does not load anything.
            Data.Dispose();
            Definitions.Dispose();
            Configurations.Dispose();

            if (SubObjects == null || SubObjects.Count <= 0) {
                return;
            }

            foreach (var childDataObject in SubObjects.Where(dataContent => dataContent != null)) {
                childDataObject.Dispose();
            }

            SubObjects.Clear();
        }
    }
}
