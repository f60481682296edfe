/*
 * Represents a data activity that keeps its id and link in its item data, pushes them down to its
 * sub-objects and loads its child tree from the data manager. Setting DataGuid or DataLink writes
 * the value and copies it into each sub-object that is not deleted. Init(level) runs the base
 * initialisation and, unless level is 0, rebuilds SubObjects through InitSubData. InitSubData
 * queries module children and then item children by this object's link, creates each one through
 * the factory, wires its owner, parent and tag, and initialises it with one level less.
 */
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
using Pelnolia.VPSystem.VPManagement.Extension;
using static Pelnolia.VPSystem.VPManagement.VPDataConvertFunction;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes;
using Enumeration = Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPData
{
    /// <summary>
    /// Diese Klasse stellt eine Datenaktivität dar, die von VPItemDataObject erbt. Sie ist für die Verwaltung von Daten eines Elements zuständig.
    /// </summary>
    public class VPItemDataObjectItem : VPData.VPItemDataObject
    {
        /// <summary>
        /// Stellt eine ID dar, die die eindeutige Datenaktivität identifiziert.
        /// </summary>
        /// <value>Eindeutige ID</value>
        /// <returns>GUID</returns>
        public override System.Guid DataGuid
        {
            get { return ItemData.GetGuidValue("id"); }
            set
            {
                ItemData.SetValue("id", value);
                // Deleted sub-objects keep their old reference. Sub-objects of class "item" store
                // the id as "parentid" and are re-parented to this object; all others store it as
                // "ownerid".
                foreach (IVPItemDataObject item in SubObjects.Where(item => item.Status != Enumeration.EVPItemStatus.DELETED))
                {
                    string attribute = "ownerid";
                    if (item.ItemClass.Value == "item")
                    {
                        attribute = "parentid";
                        item.Parent = this;
                    }
                    item.Data.SetValue(attribute, value);
                }
            }
        }

        /// <summary>
        /// Stellt einen Links dar, die die eindeutige Datenaktivität identifiziert.
        /// </summary>
        /// <value>Eindeutiger Link</value>
        /// <returns>Link</returns>
        public override int DataLink
        {
            get { return ItemData.GetValue<int>("link"); }
            set
            {
                ItemData.SetValue("link", value);
                // The link spreads the same way as DataGuid: "parentlink" for "item" sub-objects,
                // "ownerlink" for the rest, and deleted ones are skipped.
                foreach (IVPItemDataObject item in SubObjects.Where(item => item.Status != Enumeration.EVPItemStatus.DELETED))
                {
                    string attribute = "ownerlink";
                    if (item.ItemClass.Value == "item")
                    {
                        attribute = "parentlink";
                        item.Parent = this;
                    }
                    item.Data.SetValue(attribute, value);
                }
            }
        }

        /// <summary>
        /// Initialisiert einen VPDataObjectItem-Objekt.
        /// </summary>
        public VPItemDataObjectItem() { }

        /// <summary>
        /// Initialisiert einen VPDataObjectItem-Objekt.
        /// </summary>
        /// <param name="manager">Datenmanager</param>
        /// <param name="accessor">Datenbankschnittstelle</param>
        /// <param name="id">Datenaktivitätsid</param>
        public VPItemDataObjectItem(IVPDataManagement manager, IVPDataAccessor accessor, int id)
            : base(manager, accessor, id) { }

        /// <summary>
        /// Initialisiert einen VPDataObjectItem-Objekt.
        /// </summary>
        /// <param name="manager">Datenmanager</param>
        /// <param name="accessor">Datenbankschnittstelle</param>
        /// <param name="id">Datenaktivitätsid</param>
        public VPItemDataObjectItem(IVPDataManagement manager, IVPDataAccessor accessor, System.Guid id)
            : base(manager, accessor, id) { }

        /// <summary>
        /// Diese Methode initialisiert diese Datenaktivität sowie die untergeordneten Datenaktivitäten.
        /// </summary>
        /// <param name="subObjectLevel">Level für untergeordnete Objekte</param>
        /// <returns>true - Datenaktivität initialisiert false - Es ist ein Fehler aufgetreten</returns>
        public override bool Init(int subObjectLevel)
        {
            // If the base initialisation fails, this returns false and leaves SubObjects
            // untouched.
            if (Init())
            {
                // Level 0 keeps the existing sub-objects. Any other level discards them before
                // reloading, so repeated Init calls do not stack duplicate children.
                if (subObjectLevel != 0)
                {
                    SubObjects.Clear();
                    InitSubData(subObjectLevel);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Diese Methode initialisiert die untergeordneten Datenaktivität mit der Parameterangabe.
        /// </summary>
        /// <param name="subObjectLevel">Level für untergeordnete Datenaktivitäten</param>
        internal override void InitSubData(int subObjectLevel)
        {
            // The level is decremented before the children are initialised. Level 1 loads direct
            // children and passes 0 to them, so loading stops there; a negative level never
            // reaches 0 and loads as deep as children exist.
            --subObjectLevel;

            int dataLink = Data.GetValue<int>("link");
            // Children are looked up by this object's link, so a link of 0 loads none.
            if (dataLink == 0)
                return;

            if (DataManager == null || Accessor == null)
            {
                return;
            }
            // Module children are read through a fresh accessor in module context, and each of
            // them is created with that same accessor.
            IVPDataAccessor clone = Accessor.DataSource.CreateAccessor(VPAccessorDataContext.EVPDataSourceBaseContext.Modul);

            List<IVPResultChildSelection> list = DataManager.GetSubObjectList(clone, dataLink, ownerItem: this);
            // A null list skips both the module query and the item query.
            if (list != null)
            {
                if (list.Count > 0)
                {
                    foreach (IVPResultChildSelection item in list)
                    {
                        // Each new child is the last entry, hence the Count - 1 index. It receives
                        // this object's owner item, parent and image before its own Init runs.
                        SubObjects.Add((VPData.IVPItemDataObject)VPItemDataObjectFactory.Instance.CreateDataObject(DataManager, clone, item.Id));
                        SubObjects[SubObjects.Count - 1].OwnerItem = OwnerItem;
                        SubObjects[SubObjects.Count - 1].Parent = this;
                        SubObjects[SubObjects.Count - 1].Image = Image;
                        // The tag is copied only when the selection is a tree selection.
                        if (item is IVPResultTreeChildSelection selection)
                            SubObjects[SubObjects.Count - 1].Tag = selection.Tag;
                        SubObjects[SubObjects.Count - 1].Init(subObjectLevel);
                    }
                }
                // The list is reused for the item query, so it is emptied first.
                list.Clear();

                clone = Accessor.DataSource.CreateAccessor(VPAccessorDataContext.EVPDataSourceBaseContext.Item);

                // Item children are queried by this link in item context. Unlike module children,
                // they are created with this object's own Accessor and receive no image.
                list.AddRange(DataManager.GetSubObjectList(clone, null, dataLink, ownerItem: this));
                if (list.Count > 0)
                {
                    foreach (IVPResultChildSelection item in list)
                    {
                        SubObjects.Add((VPData.IVPItemDataObject)VPItemDataObjectFactory.Instance.CreateDataObject(DataManager, Accessor, item.Id));
                        SubObjects[SubObjects.Count - 1].OwnerItem = OwnerItem;
                        SubObjects[SubObjects.Count - 1].Parent = this;
                        if (item is IVPResultTreeChildSelection selection)
                            SubObjects[SubObjects.Count - 1].Tag = selection.Tag;
                        SubObjects[SubObjects.Count - 1].Init(subObjectLevel);
                    }
                }
            }
        }
    }
}
