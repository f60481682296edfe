using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPData
{
    /// <summary>
    /// Repräsentiert alle ItemDaten, welch im Projekt angelegt worden sind.
    /// Definitionen sind Parameter, die in den jeweiligen Geräten konfiguriert werden können.
    /// </summary>
    public class VPItemDataDefinition : IVPWriteableObject
    {
        /// <summary>
        /// A new definition starts Dirty, so it counts as changed until its status is set
        /// otherwise.
        /// </summary>
        private EVPItemStatus _status = EVPItemStatus.Dirty;

        /// <summary>
        /// Initialisiert eine neue Instanz des Typs VPItemDataDefinition.
        /// </summary>
        /// <param name="owner"></param>
        public VPItemDataDefinition(IVPItemDataObject owner)
        {
            // The dictionary key is the definition name; each content holds its attributes, such
            // as "name", "id" and "link".
            Data = new Dictionary<string, VPItemDataContent>();
            Owner = owner;
        }

        /// <summary>
        /// Gibt die enthaltene Dictionary zurück.
        /// </summary>
        public Dictionary<string, VPItemDataContent> Data { get; private set; }

        /// <summary>
        /// Hersteller Id des Geräts.
        /// </summary>
        public string Vendor { get { return GetValue("vendor", "value"); } }

        /// <summary>
        /// Das zugeordnete Objekt.
        /// </summary>
        public IVPItemDataObject Owner { get; set; }

        /// <summary>
        /// Zustand des Objekts.
        /// </summary>
        public EVPItemStatus Status
        {
            get { return _status; }
            set
            {
                // Setting New again is not skipped, so every call hands out fresh ids. Other
                // values are ignored when they are unchanged.
                if (_status == value && value != EVPItemStatus.New) return;
                _status = value;
                switch (_status)
                {
                    case EVPItemStatus.Dirty:
                        // Dirty is pushed down to every content. Other states change only this
                        // object, except New.
                        foreach (var pair in Data)
                        {
                            pair.Value.Status = EVPItemStatus.Dirty;
                        }
                        break;
                    case EVPItemStatus.New:
                        SetDataObjectContentAsNew();
                        break;
                }
            }
        }

        /// <summary>
        /// Initialisiert die Objekt Daten aus die Datenbank.
        /// </summary>
        public bool Init()
        {
            try
            {                
                // Loading needs an owner, an accessor and a positive "link". A link of 0 or less
                // means the owner has no stored record, so nothing is loaded but true is still
                // returned.
                if (Owner != null && Owner.Accessor != null && Owner.Data.GetValue<int>("link")>0)
                {
                    // SetData is passed as the callback, so each loaded parameter is merged by
                    // name into Data.
                    Owner.DataManager.LoadDefinition(Owner.Accessor, null, Owner.Data.GetValue<int>("link"),SetData);
                } 
                return true;               
            }
            catch (VPSystemException)
            {
            }
            // False is returned only when loading threw a VPSystemException. Other exceptions pass
            // through.
            return false;
        }

        /// <summary>
        /// Adds the content or replaces it under its "name" value, so a duplicate name keeps the
        /// last content.
        /// </summary>
        private void AppendData(VPItemDataContent data)
        {
            if (data == null) return;
            string name = data.GetValue("name");
            if (Data.ContainsKey(name))
                Data[name] = data;
            else
                Data.Add(name, data);
        }

        /// <summary>
        /// Setzt eine Definition in der Objekt Liste.
        /// </summary>
        /// <param name="data"></param>
        public void SetData(IVPDataParameter data)
        {
            // Parameters without a name are dropped, since the name is the dictionary key.
            if (data == null || string.IsNullOrEmpty(data.Name)) return;
            // An existing entry is updated in place, so references held elsewhere to that content
            // stay valid.
            if (Data.ContainsKey(data.Name))
                Data[data.Name].SetData(data);
            else
                Data.Add(data.Name, new VPItemDataContent(Owner, data));
        }

        /// <summary>
        /// Gibt einen Definition Wert zurück.
        /// </summary>
        /// <param name="definitionName">Name der Definition.</param>
        /// <returns></returns>
        public VPItemDataContent GetValue(string definitionName)
        {
            VPItemDataContent content;
            if (definitionName != null && Data.TryGetValue(definitionName, out content))
                return content;
            
            // An unknown or null name gives a fresh empty content rather than null. Callers
            // therefore get default attribute values, and the null checks in the overloads below
            // never fire for this method.
            return new VPItemDataContent(Owner);  
        }

        /// <summary>
        /// Gibt einen Attribut Wert zu einem Definition Eintrag zurück.
        /// </summary>
        /// <param name="definitionName">Name der Definition.</param>
        /// <param name="attributeName">Name des Attributs.</param>
        /// <returns></returns>
        public string GetValue(string definitionName, string attributeName)
        {
            return GetValue(definitionName, attributeName, null);
        }

        /// <summary>
        /// Gibt einen Attribut Wert zu einem Definition Eintrag zurück.
        /// </summary>
        /// <param name="definitionName">Name der Definition.</param>
        /// <param name="attributeName">Name des Attributs.</param>
        /// <param name="cultureInfo"></param>
        public string GetValue(string definitionName, string attributeName, CultureInfo cultureInfo)
        {
            // GetValue never returns null here, so a missing definition gives whatever an empty
            // content returns for the attribute, not string.Empty.
            var value = GetValue(definitionName);
            if (value != null)
                return value.GetValue(attributeName, cultureInfo);
            return string.Empty;
        }

        /// <summary>
        /// Gibt einen Attribut Wert zu einem Definition Eintrag zurück.
        /// </summary>
        /// <param name="definitionName">Name der Definition.</param>
        /// <param name="attributeName">Name des Attributs.</param>
        public TValueType GetValue<TValueType>(string definitionName, string attributeName)
            where TValueType : struct
        {
            // Used only if value is null, which GetValue(string) does not return. Missing
            // definitions therefore give the empty content's default.
            var returnValue = new TValueType();
            var value = GetValue(definitionName);
            return value == null ? returnValue : value.GetValue<TValueType>(attributeName);
        }

        /// <summary>
        /// Gibt einen Attribut Wert zu einem Definition Eintrag zurück.
        /// </summary>
        /// <param name="definitionName">Name der Definition.</param>
        /// <param name="attributeName">Name des Attributs.</param>
        public Guid GetGuidValue(string definitionName, string attributeName)
        {
            var value = GetValue(definitionName);
            if (value != null) 
                return value.GetGuidValue(attributeName);
            return Guid.Empty;
        }

        /// <summary>
        /// Gibt einen Attribut Wert zu einem Definition Eintrag zurück.
        /// </summary>
        /// <param name="definitionName">Name der Definition.</param>
        /// <param name="attributeName">Name des Attributs.</param>
        public XElement GetXmlValue(string definitionName, string attributeName)
        {
            var value = GetValue(definitionName);
            if (value != null)
                return value.GetXmlValue(attributeName);
            return null;
        }

        /// <summary>
        /// Setzt einen Attribut Wert zu einem Definition Eintrag.
        /// </summary>
        /// <param name="definitionName">Name der Definition.</param>
        /// <param name="attributeName">Name des Attributs.</param>
        /// <param name="newValue">Neuer Wert des Attributs.</param>
        public void SetValue(string definitionName, string attributeName, object newValue)
        {
            // TryGetValue throws ArgumentNullException for a null definitionName; only the
            // attribute name is checked.
            if (string.IsNullOrEmpty(attributeName)) return;
            VPItemDataContent value;
            // When the definition is missing, AddValue stores the value itself and value stays
            // null, so the value is not written twice.
            if (!Data.TryGetValue(definitionName, out value))
                AddValue(attributeName, definitionName, newValue, VPDataConvertFunction.GetValueType(newValue));
            if (value != null)
                value.SetValue(attributeName, newValue);
        }

        /// <summary>
        /// Setzt einen Attribut Wert zu einem Definition Eintrag.
        /// </summary>
        /// <param name="definitionName">Name der Definition.</param>
        /// <param name="attributeName">Name des Attributs.</param>
        /// <param name="newValue">Neuer Wert des Attributs.</param>
        /// <param name="valueType">Datentyp des Attributs.</param>
        public void SetValue(string definitionName, string attributeName, object newValue,
            VPDataConvertFunction.EVPValueType valueType)
        {
            if (string.IsNullOrEmpty(attributeName)) return;
            VPItemDataContent value;
            if (!Data.TryGetValue(definitionName, out value))
                AddValue(attributeName, definitionName, newValue, valueType);
            if (value != null)
                value.SetValue(attributeName, newValue);
        }

        /// <summary>
        /// Builds a content for a definition that is not stored yet. "id" is empty and "link" is 0
        /// until it is saved; "ownerid" and "ownerlink" tie it to Owner.
        /// </summary>
        private void AddValue(string attributeName, string definitionName, object newValue,
            VPDataConvertFunction.EVPValueType valueType)
        {
            var newData = new VPItemDataContent(Owner);
            newData.SetValue("name", definitionName);
            newData.SetValue(attributeName, newValue, valueType);
            newData.SetValue("id", Guid.Empty);
            newData.SetValue("link", 0);
            // Owner must not be null here, or this throws.
            newData.SetValue("ownerid", Owner.DataGuid);
            newData.SetValue("ownerlink", Owner.DataLink);
            newData.SetValue("valuetype", (byte) valueType);
            // Each new definition gets its own resource Guid, while the resource link stays 0.
            newData.SetValue("ressourcenId", Guid.NewGuid());
            newData.SetValue("ressourcenLink", 0);
            newData.SetValue("ressourcenTag", "id");
            newData.SetValue("ressourcenTagId", 0);
            AppendData(newData);
        }

        /// <summary>
        /// Erzeugt eine Kopie des Objekts.
        /// </summary>
        /// <param name="target">Kopierziel Objekt.</param>
        /// <returns></returns>
        public VPItemDataDefinition Clone(VPItemDataDefinition target)
        {
            // The target's entries are replaced, not merged. Each copy is built against
            // target.Owner.
            target.Data.Clear();
            foreach (var pair in Data)
            {
                target.Data.Add(pair.Key, pair.Value.Clone(new VPItemDataContent(target.Owner) {Status = EVPItemStatus.New}));
            }
            // Setting New on the target gives every copied content and attribute new ids, so the
            // copy is not mixed up with the source rows.
            target.Status = EVPItemStatus.New;
            return target;
        }

        /// <summary>
        /// Alle Definitionen in der Liste als neue Objekte kennzeichnen.
        /// </summary>
        private void SetDataObjectContentAsNew()
        {
            // Marks each content and every attribute as unsaved. Each gets a new "id" and "link"
            // -1, and its resource fields are reset.
            foreach (var pair in Data)
            {
                pair.Value.SetValue("id", Guid.NewGuid());
                pair.Value.SetValue("link", -1);
                pair.Value.SetValue("ressourcenId", Guid.Empty);
                pair.Value.SetValue("ressourcenLink", 0);
                pair.Value.SetValue("ressourcenTag", "id");
                pair.Value.SetValue("ressourcenTagId", 0);
                foreach (var item in pair.Value.Attributs.Data)
                {
                    item.Value.SetValue("id", Guid.NewGuid());
                    item.Value.SetValue("link", -1);
                    item.Value.SetValue("ressourcenId", Guid.Empty);
                    item.Value.SetValue("ressourcenLink", 0);
                    item.Value.SetValue("ressourcenTag", "id");
                    item.Value.SetValue("ressourcenTagId", 0);
                }
            }
        }

        /// <summary>
        /// Gibt die enthaltenen Definitionen frei.
        /// </summary>
        public void Dispose()
        {
            // Owner is cleared first. Disposed contents are then removed, so the object is empty
            // afterwards.
            Owner = null;
            if (Data != null)
            {
                foreach (KeyValuePair<string, VPItemDataContent> pair in Data)
                {
                    pair.Value.Dispose();
                }
                Data.Clear();
            }
        }
    }
}
