using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using static Pelnolia.VPSystem.VPManagement.VPDataConvertFunction;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPData
{
    /// <summary>
    /// Diese Klasse stellt im Datenobjekt die einzelnen Konfigurationen dar, sie besteht selbst wieder aus Definitionen, die die einzelnen Eigenschaften eines Datenelementes oder
    /// Datenaktivität besitzt.
    /// </summary>
    public class VPItemDataConfiguration : IVPWriteableObject, IVPReadableObject, IDisposable
    {
        /// <summary>
        /// New configurations start READONLY; only DO_SAVE forces new ids when assigned.
        /// </summary>
        private EVPItemStatus _status = EVPItemStatus.READONLY;
        /// <summary>
        ///     Konfigurationsname
        /// </summary>
        public string Name
        {
            get => GetValue("name", "value");
            set
            {
                // The unchanged case is skipped, so neither notifications nor the hardware
                // parameter write happen for the same name.
                if (Name != value)
                {
                    SetValue(
                        "name", "value", value);
                    // Notifications go out only when the owning item is a VPObject; the tree
                    // caption update also needs a UI owner with an ItemUI.
                    if (Owner.OwnerItem is VPObject sender)
                    {
                        sender.OnPropertyChanged(nameof(Name));
                        if (Owner.OwnerItem is IVPItemUIOwner uIOwner)
                        {
                            if (uIOwner.ItemUI == null)
                            {
                                return;
                            }
                            uIOwner.ItemUI.ItemTree.OnPropertyChanged("TreeCaption");
                            if (sender is VPCpu300Device device)
                            {
                                device.OnPropertyChanged("TreeCaption");
                                // For this device type the new name is also passed to the CPU's
                                // hardware configuration, as parameter (0, 21, 2); ElementAt(0)
                                // throws if Plcs is empty.
                                if (device.Plcs.ElementAt(0) is VPComponentCpu cpu && cpu.S7HardwareConfigurationProject != null)
                                    cpu.S7HardwareConfigurationProject.ChangeParameter(0, 21, 2, value);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Kommentierung zum Element
        /// </summary>
        public string Comment
        {
            get => GetValue("comment", "value");
            set
            {
                if (Comment == value)
                    return;

                SetValue("comment", "value", value);
            }
        }

        /// <summary>
        ///     Ersteller des Elementes
        /// </summary>
        public string Autor
        {
            // Unlike Name and Comment, the author is written and announced even when unchanged.
            get => GetValue("author", "value");
            set
            {
                SetValue("author", "value", value);
                if (Owner.OwnerItem is VPObject)
                    ((VPObject)Owner.OwnerItem).OnPropertyChanged("Autor");
            }
        }

        /// <summary>
        ///     Definitionen des nachfolgenden Dokuments
        /// </summary>
        public Dictionary<string, VPItemDataContent> Data { get; private set; }

        /// <summary>
        ///     Daten-Objekt
        /// </summary>
        public IVPItemDataObject Owner { get; set; }

        /// <summary>
        /// Gets or sets the object status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public EVPItemStatus Status
        {
            get { return _status; }
            set
            {
                // DO_SAVE is processed again on every assignment, so each assignment gives fresh
                // ids even when the status is already DO_SAVE.
                if (_status == value && value != EVPItemStatus.DO_SAVE)
                    return;


                _status = value;
                switch (_status)
                {
                    case EVPItemStatus.READONLY:
                        // READONLY is pushed down to every content. Other statuses change only
                        // this object.
                        foreach (var valueItem in Data)
                        {
                            valueItem.Value.Status = EVPItemStatus.READONLY;
                        }

                        break;

                    case EVPItemStatus.DO_SAVE:
                        SetDataObjectContentAsNew();
                        break;

                }
            }
        }

        /// <summary>
        /// Initialisiert mit der Parameterangabe die nachfolgende Definition.
        /// </summary>
        /// <param name="owner">Daten-Objekt</param>
        public VPItemDataConfiguration(IVPItemDataObject owner)
        {
            Data = new Dictionary<string, VPItemDataContent>();
            Owner = owner;
        }

        /// <summary>
        /// Initialisiert die nachfolgende Definition.
        /// </summary>
        public bool Init()
        {
            try
            {
                // Nothing is loaded without an owner, an accessor and a positive link; that still
                // returns true.
                if (Owner != null && Owner.Accessor != null)
                {
                    var link = Owner.Data.GetValue<int>("link");
                    if (link > 0)
                    {
                        // Each loaded parameter is passed to SetData. Only VPSystemException makes
                        // Init return false; other exceptions propagate.
                        Owner.DataManager.LoadConfiguration(Owner.Accessor, null, link,
                                SetData);
                    }
                }
            }
            catch (VPSystemException)
            {
               return false;
            }
            return true;
        }

        /// <summary>
        /// Fügt die Werte aus dem Parameter hinzu.
        /// </summary>
        /// <param name="data">Attribute aus Datenbank</param>
        void AppendData(VPItemDataContent data)
        {
            if (data != null)
            {
                var configurationName = data.GetValue("name");
                // Replaces existing content that has the same name.
                if (Data.ContainsKey(configurationName))
                    Data[configurationName] = data;
                else
                    Data.Add(configurationName, data);
            }
        }

        /// <summary>
        /// Setzt die Werte für alle Konfigurationen.
        /// </summary>
        /// <param name="data">Attribute aus Datenbank</param>
        public void SetData(IVPDataParameter data)
        {
            if (data != null)
            {
                // Known names are updated in place, keeping the existing object; sub-items replace
                // their entries entirely.
                if (Data.ContainsKey(data.Name))
                {
                    Data[data.Name].SetData(data);
                }
                else
                {
                    Data.Add(data.Name, new VPItemDataContent(Owner, data));
                }

                if (data.Items != null)
                {
                    foreach (var dataItem in data.Items)
                    {
                        if (Data[data.Name].SubData.ContainsKey(dataItem.Name))
                        {
                            Data[data.Name].SubData[dataItem.Name] = new VPItemDataContent(Owner, dataItem);
                        }
                        else
                        {
                            Data[data.Name].SubData.Add(dataItem.Name, new VPItemDataContent(Owner, dataItem));
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Gibt ein Konfigurationsattribut auf Basis des Konfigurationsnamen aus.
        /// </summary>
        /// <param name="definitionName">Konfigurationsname</param>
        /// <returns>Gefundenes Konfigurationsattribut oder ein neues, leeres Attribut</returns>
        public VPItemDataContent GetValue(string definitionName)
        {
            // An unknown name returns a new empty content that is not added to Data, so writing to
            // it changes nothing stored.
            if (Data.TryGetValue(definitionName, out VPItemDataContent result))
                return result;
            else
                return new VPItemDataContent(Owner);
        }

        /// <summary>
        /// Gibt den Konfigurationswert als einen string außerhalb des Datencontainers aus.
        /// </summary>
        /// <param name="definitionName">Konfigurationsname</param>
        /// <param name="attributeName">Attributname</param>
        /// <returns>Wert des Konfigurationsattributes</returns>
        public string GetValue(string definitionName, string attributeName)
            => GetValue(definitionName, attributeName, null);

        /// <summary>
        /// Gibt den Konfigurationswert als einen string außerhalb des Datencontainers aus.
        /// </summary>
        /// <param name="definitionName">Konfigurationsname</param>
        /// <param name="attributeName">Attributname</param>
        /// <param name="cultureInfo">Locale-Information</param>
        /// <returns>Wert des Konfigurationsattributes oder (empty) bei einem Fehler.</returns>
        public string GetValue(string definitionName, string attributeName, CultureInfo cultureInfo)
        {
            var content = GetValue(definitionName);
            if (content != null)
            {
                return content.GetValue(attributeName, cultureInfo);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gibt den Konfigurationswert als einen generischen Typ außerhalb des Datencontainers aus.
        /// </summary>
        /// <param name="definitionName">Konfigurationsname</param>
        /// <param name="attributeName">Attributname</param>
        /// <returns>Wert des Konfigurationsattributes oder Default-Value bei einem Fehler.</returns>
        public TValueType GetValue<TValueType>(string definitionName, string attributeName) where TValueType : struct
        {
            TValueType result = default(TValueType);
            var content = GetValue(definitionName);
            if (content == null)
            {
                return result;
            }
            return content.GetValue<TValueType>(attributeName);
        }

        /// <summary>
        /// Gibt den Konfigurationswert als einen guid außerhalb des Datencontainers aus.
        /// </summary>
        /// <param name="definitionName">Konfigurationsname</param>
        /// <param name="attributeName">Attributname</param>
        /// <returns>Wert des Konfigurationsattributes oder Guid.Empty bei einem Fehler.</returns>
        public Guid GetGuidValue(string definitionName, string attributeName)
        {
            var content = GetValue(definitionName);
            if (content != null)
            {
                return content.GetGuidValue(attributeName);
            }
            else
            {
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Gibt den Konfigurationswert als einen Xml-Element außerhalb des Datencontainers aus.
        /// </summary>
        /// <param name="definitionName">Konfigurationsname</param>
        /// <param name="attributeName">Attributname</param>
        /// <returns>Wert des Konfigurationsattributes oder null bei einem Fehler.</returns>
        public XElement GetXmlValue(string definitionName, string attributeName)
        {
            var content = GetValue(definitionName);
            if (content != null)
            {
                return content.GetXmlValue(attributeName);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Aktualisiert den Wert in der Konfiguration.
        /// </summary>
        /// <param name="definitionName">Konfigurationsname</param>
        /// <param name="attributeName">Attributname</param>
        /// <param name="newValue">Neuer Konfigurationsattributwert</param>
        public void SetValue(string definitionName, string attributeName, object newValue)
        {
            if (string.IsNullOrEmpty(attributeName))
                return;

            // A missing definition is created with the value already set. content stays null, so
            // the save check below is skipped for it.
            if (!Data.TryGetValue(definitionName, out VPItemDataContent content))
            {
                AddValue(attributeName, definitionName, newValue, VPDataConvertFunction.GetValueType(newValue));
            }
            if (content != null)
            {
                if (VPItemDataSaveProfiler.Instance.IsOptimizingEnable)
                {
                    // When the profiler reports the value identical, it is not written, so its
                    // status does not change.
                    if (!VPItemDataSaveProfiler.Instance.CheckSaveData(this, definitionName, newValue, attributeName))
                        content.SetValue(attributeName, newValue);
                }
                else
                {
                    content.SetValue(attributeName, newValue);
                }
            }
        }

        /// <summary>
        /// Updates the configuration value.
        /// </summary>
        /// <param name="definitionName">Definition name.</param>
        /// <param name="attributeName">Attribute name.</param>
        /// <param name="newValue">The new configuration value.</param>
        /// <param name="valueType">The enumeration value type.</param>
        public void SetValue(string definitionName, string attributeName, object newValue, EVPValueType valueType)
        {
            if (string.IsNullOrEmpty(attributeName))
                return;

            if (!Data.TryGetValue(definitionName, out VPItemDataContent content))
            {
                AddValue(attributeName, definitionName, newValue, valueType);
            }

            if (content != null)
            {
                if (VPItemDataSaveProfiler.Instance.IsOptimizingEnable)
                {
                    if (!VPItemDataSaveProfiler.Instance.CheckSaveData(this, definitionName, newValue, attributeName, valueType))
                        content.SetValue(attributeName, newValue);
                }
                else
                {
                    content.SetValue(attributeName, newValue);
                }
            }
        }

        /// <summary>
        /// Remove configuration.
        /// </summary>
        /// <param name="configurationName">Name of the configuration.</param>
        public void Remove(string configurationName)
        {
            if (configurationName == null)
                throw new ArgumentNullException("configurationName");
            // Blank names are rejected as well as null. Removal only marks the content DELETED; it
            // stays in Data until saved.
            if (string.IsNullOrWhiteSpace(configurationName))
                throw new ArgumentException("configurationName is empty!", "configurationName");

            if (Data.TryGetValue(configurationName, out VPItemDataContent content))
                content.Status = EVPItemStatus.DELETED;
        }

        /// <summary>
        /// Fügt das neue Konfigurationsattribut zur vorhandenen Attributliste.
        /// </summary>
        /// <param name="attributeName">Konfigurationsattributname</param>
        /// <param name="definitionName">Konfigurationsname</param>
        /// <param name="newValue">Neuer Konfigurationswert</param>
        /// <param name="valueType">Werttyp</param>
        private void AddValue(string attributeName, string definitionName, object newValue, EVPValueType valueType)
        {
            var dataContent = new VPItemDataContent(Owner);

            dataContent.SetValue("name", definitionName);
            dataContent.SetValue(attributeName, newValue, valueType);

            // Empty id and link 0 mark content that does not exist in the database yet; it is tied
            // to the owner's current id and link.
            dataContent.SetValue("id", Guid.Empty);
            dataContent.SetValue("link", 0);
            dataContent.SetValue("ownerid", Owner.DataGuid);
            dataContent.SetValue("ownerlink", Owner.DataLink);
            dataContent.SetValue("valuetype", (byte)valueType);
            dataContent.SetValue("ressourcenId", Guid.NewGuid());
            dataContent.SetValue("ressourcenLink", 0);
            dataContent.SetValue("ressourcenTag", "id");
            dataContent.SetValue("ressourcenTagId", 0);
            AppendData(dataContent);
        }

        /// <summary>
        /// Stellt die Konfigurationsklasse als  Kopie dar.
        /// </summary>
        /// <param name="target">Ziel-Konfiguration, die mit den aktuellen Daten gefüllt wird</param>
        /// <returns>Die Ziel-Konfiguration mit den kopierten Daten dieser Konfiguration</returns>
        public VPItemDataConfiguration Clone(VPItemDataConfiguration target)
        {
            target.Data.Clear();
            foreach (var dataItem in Data)
            {
                // Each copy is created with DO_SAVE. Setting DO_SAVE on the target afterwards
                // gives all copies new ids, so they never share ids with the source.
                target.Data.Add(dataItem.Key, dataItem.Value.Clone(new VPItemDataContent(target.Owner) { Status = EVPItemStatus.DO_SAVE}));
            }
            target.Status = EVPItemStatus.DO_SAVE;
            return target;
        }

        /// <summary>
        /// Setzt als neue Datenaktivität.
        /// </summary>
        private void SetDataObjectContentAsNew()
        {
            foreach (var databaseItem in Data)
            {
                databaseItem.Value.SetValue("id", Guid.NewGuid());
                // A link of -1 together with a fresh id marks every content and its attributes for
                // insertion as new records.
                databaseItem.Value.SetValue("link", -1);
                databaseItem.Value.SetValue("ressourcenId", Guid.Empty);
                databaseItem.Value.SetValue("ressourcenLink", 0);
                databaseItem.Value.SetValue("ressourcenTag", "id");
                databaseItem.Value.SetValue("ressourcenTagId", 0);
                foreach (var item in databaseItem.Value.Attributs.Data)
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
        /// Dispose all Object sources.
        /// </summary>
        public void Dispose()
        {
            // The owner is dropped first; each content is disposed and then Data is emptied, so a
            // disposed configuration holds no values.
            Owner = null;

            if (Data != null)
            {
                foreach (var item in Data)
                {
                    item.Value.Dispose();
                }
                Data.Clear();
            }
        }
    }
}
