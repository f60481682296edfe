/*
 * Stores one record's fields as a name-to-value map of IVPContentValue entries, plus nested
 * records in SubData and a VPItemDataAttribut for attached attributes. The SetData overloads copy
 * the fields of each source data shape into fixed keys through SetValue. Each overload then puts
 * the owner's status back to what it was before the copy, so loading does not leave the owner
 * marked as changed. SetValue compares the new value with the stored one, writes only on a
 * difference, and raises the record's Status to Changed or Created, which in turn marks the owner
 * Changed. GetValue overloads read fields back as strings, SQL literals or typed values, and Clone
 * deep-copies values, attributes and sub-records into a target marked Created.
 */
namespace Pelnolia.VPSystem.VPObjects.VPData
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;
    using VPManagement;
    using VPManagement.Language;
    using VPManagement.Logging;
    using VPTypes.Enumeration;
    using static VPManagement.VPDataConvertFunction;
    using Values;

    public class VPItemDataContent : IDisposable
    {
        /// <summary>
        /// Keys are field names such as "id", "name", "valuetype" or "value"; each entry wraps its
        /// value together with its own type handling.
        /// </summary>
        public Dictionary<string, IVPContentValue> Data { get; protected internal set; } = new Dictionary<string, IVPContentValue>();

        public Dictionary<string, VPItemDataContent> SubData { get; } = new Dictionary<string, VPItemDataContent>();

        public IVPItemDataObject Owner { get; set; }

        /// <summary>
        /// Created once per record in the constructor and never replaced; Clone only updates the
        /// target's existing set.
        /// </summary>
        public VPItemDataAttribut Attributs { get; }

        private EVPItemStatus _status = EVPItemStatus.Unchanged;

        public EVPItemStatus Status
        {
            get
            {
                return _status;
            }
            // Owner must be non-null, because every assignment reads it.
            set
            {
                var oldStatus = _status;
                _status = value;
                // Changed or Created marks the owner Changed unless the owner is already Created,
                // so a new owner keeps its Created state; other values leave the owner alone.
                if (_status == EVPItemStatus.Changed || _status == EVPItemStatus.Created)
                {
                    if (Owner.Status != EVPItemStatus.Created)
                    {
                        Owner.Status = EVPItemStatus.Changed;
                    }
                }
                // Debug output is written only for Changed, as a warning, and for Unchanged, as
                // information; other states log nothing even when debug messages are on.
                if (VPItemDataSaveProfiler.Instance.IsDebugMessagesEnable)
                {
                    var debugMessage =
                        $"Status: {oldStatus} --> {Status}, Object: {Owner} [{Owner.Name}]";
                    if (_status == EVPItemStatus.Changed)
                    {
                        VPDebugProvider.WriteLine(debugMessage, "Warning");
                    }
                    if (_status == EVPItemStatus.Unchanged)
                    {
                        VPDebugProvider.WriteLine(debugMessage, "Information");
                    }
                }
            }
        }

        public VPItemDataContent(IVPItemDataObject owner)
        {
            Owner = owner;
            // Every constructor builds its own attribute set, bound to the same owner as this
            // record.
            Attributs = new VPItemDataAttribut(owner);
        }

        /// <summary>
        /// The typed constructors run the matching SetData overload after Owner is set, since
        /// SetData reads and restores Owner.Status.
        /// </summary>
        public VPItemDataContent(IVPItemDataObject owner, IVPDataComponent data)
        {
            Owner = owner;
            Attributs = new VPItemDataAttribut(owner);
            SetData(data);
        }

        public VPItemDataContent(IVPItemDataObject owner, IVPDataElement data)
        {
            Owner = owner;
            Attributs = new VPItemDataAttribut(owner);
            SetData(data);
        }

        public VPItemDataContent(IVPItemDataObject owner, IVPDataParameter data)
        {
            Owner = owner;
            Attributs = new VPItemDataAttribut(owner);
            SetData(data);
        }

        public VPItemDataContent(IVPItemDataObject owner, IVPDataParameterItem data)
        {
            Owner = owner;
            Attributs = new VPItemDataAttribut(owner);
            SetData(data);
        }

        public VPItemDataContent(IVPItemDataObject owner, IVPDataAttribut data)
        {
            Owner = owner;
            Attributs = new VPItemDataAttribut(owner);
            SetData(data);
        }

        /// <summary>
        /// Copies identity, resource, timestamp, classification and template_* fields. The
        /// description is the language manager's text for InfoTagId, with InfoText passed to it as
        /// well.
        /// </summary>
        public void SetData(IVPDataTemplate data)
        {
            // The owner's status is captured here and restored at the end, so the SetValue calls
            // below, which may mark the owner Changed, leave it as it was; this record's own
            // Status is not restored, and the restore also runs when data is null.
            var oldStatus = Owner.Status;
            if (data != null)
            {
                SetValue("id", data.Id);
                SetValue("link", data.DataLink);
                SetValue("name", data.Name);
                SetValue("ownerlink", data.OwnerLink);
                SetValue("catalogId", data.CatalogId);
                SetValue("order", data.Order);
                SetValue("version", data.Version);
                SetValue("ressourcenDefaultText", data.InfoText);
                SetValue("description",VPSystemLanguageManager.Instance.GetText(data.InfoTagId, data.InfoText));
                SetValue("ressourcenId", data.InfoId);
                SetValue("ressourcenLink", data.InfoLink);
                SetValue("ressourcenTag", data.InfoTag);
                SetValue("ressourcenTagId", data.InfoTagId);
                SetValue("ressourcenTimestamp", data.InfoModification);
                SetValue("timestamp", data.Timestamp);
                SetValue("template_link", data.TemplateDataLink);
                SetValue("template_id", data.TemplateID);
                SetValue("template_name", data.TemplateName);
                SetValue("template_owner", data.TemplateOwner);
                SetValue("template_info_id", data.TemplateInfoId);
                SetValue("template_info_link", data.TemplateInfoLink);
                SetValue("template_info_tag", data.TemplateInfoTag);
                SetValue("template_info_tagid", data.TemplateInfoTagId);
                SetValue("template_info_text", data.TemplateInfoText);
                SetValue("basetype", data.Basetype);
                SetValue("type", data.Type);
                SetValue("category", data.Category);
                SetValue("class", data.Class);
                SetValue("group", data.Group);
                SetValue("sort", data.Sort);
            }
            Owner.Status = oldStatus;
        }

        /// <summary>
        /// Same common fields as the template overload, except that the template fields come from
        /// DataTemplateLink, DataTemplateGuid and DataTemplateGroupID and there is no template name
        /// or info.
        /// </summary>
        public void SetData(IVPDataComponent data)
        {
            var oldStatus = Owner.Status;
            if (data != null)
            {
                SetValue("id", data.Id);
                SetValue("link", data.DataLink);
                SetValue("name", data.Name);
                SetValue("ownerlink", data.OwnerLink);
                SetValue("catalogId", data.CatalogId);
                SetValue("order", data.Order);
                SetValue("version", data.Version);
                SetValue("ressourcenDefaultText", data.InfoText);
                SetValue("description", VPSystemLanguageManager.Instance.GetText(data.InfoTagId, data.InfoText));
                SetValue("ressourcenId", data.InfoId);
                SetValue("ressourcenLink", data.InfoLink);
                SetValue("ressourcenTag", data.InfoTag);
                SetValue("ressourcenTagId", data.InfoTagId);
                SetValue("ressourcenTimestamp", data.InfoModification);
                SetValue("timestamp", data.Timestamp);
                SetValue("basetype", data.Basetype);
                SetValue("type", data.Type);
                SetValue("category", data.Category);
                SetValue("class", data.Class);
                SetValue("group", data.Group);
                SetValue("sort", data.Sort);
                SetValue("template_link", data.DataTemplateLink);
                SetValue("template_id", data.DataTemplateGuid);
                SetValue("template_group_id", data.DataTemplateGroupID);
            }
            Owner.Status = oldStatus;
        }

        public void SetData(IVPDataElement data)
        {
            var oldStatus = Owner.Status;
            if (data != null)
            {
                SetValue("id", data.Id);
                SetValue("link", data.DataLink);
                SetValue("name", data.Name);
                SetValue("ownerlink", data.OwnerLink);
                // Elements also carry a parent link, and they have no catalog id, order, version
                // or class.
                SetValue("parentlink", data.Parent);
                SetValue("ressourcenDefaultText", data.InfoText);
                SetValue("description", VPSystemLanguageManager.Instance.GetText(data.InfoTagId, data.InfoText));
                SetValue("ressourcenId", data.InfoId);
                SetValue("ressourcenLink", data.InfoLink);
                SetValue("ressourcenTag", data.InfoTag);
                SetValue("ressourcenTagId", data.InfoTagId);
                SetValue("ressourcenTimestamp", data.InfoModification);
                SetValue("timestamp", data.Timestamp);
                SetValue("basetype", data.Basetype);
                SetValue("type", data.Type);
                SetValue("category", data.Category);
                SetValue("group", data.Group);
                SetValue("sort", data.Sort);
                SetValue("template_link", data.DataTemplateLink);
                SetValue("template_id", data.DataTemplateGuid);
                SetValue("template_group_id", data.DataTemplateGroupId);
            }
            Owner.Status = oldStatus;
        }


        public void SetData(IVPDataParameter data)
        {
            var oldStatus = Owner.Status;
            if (data != null)
            {
                SetValue("id", data.Id);
                SetValue("link", data.DataLink);
                SetValue("ownerlink", data.OwnerLink);
                SetValue("name", data.Name);
                // The raw bytes are kept under "v_value" as DbBinary. "value" holds the same bytes
                // converted to the declared value type, and it is skipped for null bytes or for a
                // ByteArray type.
                SetValue("valuetype", data.ValueType);
                SetValue("v_value", data.Value, VPDataConvertFunction.EVPValueType.DbBinary);
                if (data.Value != null && (VPDataConvertFunction.EVPValueType)data.ValueType != VPDataConvertFunction.EVPValueType.ByteArray)
                {
                    SetValue("value", ConvertTo((VPDataConvertFunction.EVPValueType)data.ValueType, data.Value.ToArray()), (VPDataConvertFunction.EVPValueType)data.ValueType);
                }
                // x_value is written only when present, so an existing x_value stays in place when
                // the source has none.
                if (data.XValue != null)
                {
                    SetValue("x_value", data.XValue);
                }
                SetValue("ressourcenDefaultText", data.InfoText);
                SetValue("description", VPSystemLanguageManager.Instance.GetText(data.InfoTagId, data.InfoText));
                SetValue("ressourcenId", data.InfoId);
                SetValue("ressourcenLink", data.InfoLink);
                SetValue("ressourcenTag", data.InfoTag);
                SetValue("ressourcenTagId", data.InfoTagId);
                SetValue("ressourcenTimestamp", data.InfoModification);
                SetValue("timestamp", data.Timestamp);
                SetValue("group", data.Group);
            }
            Owner.Status = oldStatus;
        }

        public void SetData(IVPDataParameterItem data)
        {
            var oldStatus = Owner.Status;
            if (data != null)
            {
                SetValue("id", data.Id);
                SetValue("link", data.DataLink);
                SetValue("ownerlink", data.OwnerLink);
                SetValue("name", data.Name);
                SetValue("type", data.Type);
                SetValue("valuetype", data.ValueType);
                // Both keys get data.Value unconverted. Because "valuetype" is written just
                // before, a newly added "value" entry is created with that type by SetValue.
                SetValue("v_value", data.Value);
                SetValue("value", data.Value);
                if (data.XValue != null)
                {
                    SetValue("x_value", data.XValue);
                }
                SetValue("ressourcenDefaultText", data.InfoText);
                SetValue("description", VPSystemLanguageManager.Instance.GetText(data.InfoTagId, data.InfoText));
                SetValue("ressourcenId", data.InfoId);
                SetValue("ressourcenLink", data.InfoLink);
                SetValue("ressourcenTag", data.InfoTag);
                SetValue("ressourcenTagId", data.InfoTagId);
                SetValue("ressourcenTimestamp", data.InfoModification);
                SetValue("timestamp", data.Timestamp);
            }
            Owner.Status = oldStatus;
        }

        public void SetData(IVPDataAttribut data)
        {
            var oldStatus = Owner.Status;
            if (data != null)
            {
                SetValue("id", data.Id);
                SetValue("link", data.DataLink);
                SetValue("ownerlink", data.OwnerLink);
                SetValue("name", data.Name);
                SetValue("valuetype", data.ValueType);
                // As in the parameter item overload, "valuetype" precedes "value", so a new
                // "value" entry takes that type.
                SetValue("v_value", data.Value);
                SetValue("value", data.Value);
                if (data.XValue != null)
                {
                    SetValue("x_value", data.XValue);
                }
                SetValue("ressourcenDefaultText", data.InfoText);
                SetValue("description", VPSystemLanguageManager.Instance.GetText(data.InfoTagId, data.InfoText));
                SetValue("ressourcenId", data.InfoId);
                SetValue("ressourcenLink", data.InfoLink);
                SetValue("ressourcenTag", data.InfoTag);
                SetValue("ressourcenTagId", data.InfoTagId);
                SetValue("ressourcenTimestamp", data.InfoModification);
                SetValue("timestamp", data.Timestamp);
                SetValue("group", data.Group);
            }
            Owner.Status = oldStatus;
        }

        /// <summary>
        /// Returns null when the attribute is missing, whereas the string GetValue returns an empty
        /// string.
        /// </summary>
        public IVPContentValue GetValueInstance(string attributeName)
        {
            IVPContentValue attributeValue;
            Data.TryGetValue(attributeName, out attributeValue);
            return attributeValue;
        }

        /// <summary>
        /// With no culture, DateTime uses its default ToString and XML is written without
        /// formatting.
        /// </summary>
        public string GetValue(string attributeName)
        {
            return GetValue(attributeName, (CultureInfo) null);
        }

        public string GetValue(string attributeName, CultureInfo cultureInfo)
        {
            IVPContentValue attributeValue;
            // A missing key and a stored null both give an empty string.
            return Data.TryGetValue(attributeName, out attributeValue) ? GetStringValue(attributeValue.Value, cultureInfo) : string.Empty;
        }

        /// <summary>
        /// Produces an N'...' SQL string literal with each single quote doubled. For example, it's
        /// becomes N'it''s'. A missing key or an empty value yields nullText, which becomes NULL
        /// when it is passed empty.
        /// </summary>
        public string GetValue(string attributeName, string nullText, CultureInfo cultureInfo = null)
        {
            if (string.IsNullOrEmpty(nullText))
            {
                nullText = "NULL";
            }
            IVPContentValue attributeValue;
            if (Data.TryGetValue(attributeName, out attributeValue))
            {
                var value = GetStringValue(attributeValue.Value, cultureInfo);

                if (!string.IsNullOrEmpty(value))
                {
                    return $"N'{value.Replace("'", "''")}'";
                }
                return nullText;
            }
            return nullText;
        }

        /// <summary>
        /// Without a culture, an XElement is serialized on one line, and a serialization error is
        /// logged and turned into an empty string. With a culture, only DateTime uses it; every
        /// other type, XML included, falls back to ToString().
        /// </summary>
        private string GetStringValue(object value, CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return string.Empty;
            }

            if (cultureInfo == null)
            {
                if (value is XElement xmlValue)
                {
                    try
                    {
                        return xmlValue.ToString(SaveOptions.DisableFormatting);
                    }
                    catch (Exception exception)
                    {
                        VPLoggingFunctions.Error(this, exception);
                    }
                    return string.Empty;
                }
                return value.ToString();
            }
            if (value is DateTime)
            {
                var dateTimeValue = (DateTime)value;
                return dateTimeValue.ToString(cultureInfo);
            }
            return value.ToString();
        }

        /// <summary>
        /// Returns default(TValueType) when the key is missing or EqualsPelnoliaType rejects the
        /// stored entry for this type; otherwise GetValueAsType converts the stored value.
        /// </summary>
        public TValueType GetValue<TValueType>(string attributeName) where TValueType : struct
        {
            TValueType? value = default(TValueType);
            IVPContentValue valueContent;

            if (Data.TryGetValue(attributeName, out valueContent) && valueContent.EqualsPelnoliaType(value))
            {
                value = valueContent.GetValueAsType<TValueType>();
            }
            
            return value.Value;
        }

        /// <summary>
        /// Only a VPContentValueGuid entry is read; any other entry type or a missing key gives
        /// Guid.Empty.
        /// </summary>
        public Guid GetGuidValue(string attributeName)
        {
            IVPContentValue valueContent;
            return Data.TryGetValue(attributeName, out valueContent) && valueContent is VPContentValueGuid ? (Guid) valueContent.Value : Guid.Empty;
        }

        /// <summary>
        /// Only a VPContentValueXml entry is read; anything else gives null.
        /// </summary>
        public XElement GetXmlValue(string attributeName)
        {
            IVPContentValue valueContent;
            return Data.TryGetValue(attributeName, out valueContent) && valueContent is VPContentValueXml ? (XElement)valueContent.Value : null;
        }
        
        public void SetValue(string attributeName, object newValue)
        {
            // A new key counts as a change unless the owner is Loading or New. For an existing key
            // the flag is recomputed below from a real value comparison.
            var attributChanged = Owner.Status != EVPItemStatus.Loading && Owner.Status != EVPItemStatus.New;
            if (string.IsNullOrEmpty(attributeName))
            {
                return;
            }
            if (!Data.ContainsKey(attributeName))
            {
                // When "valuetype" is already present, a new "value" entry is typed by parsing the
                // string form of that stored value as EVPValueType. SetData writes "valuetype"
                // before "value", which makes this branch apply.
                if ((attributeName == "value") && Data.ContainsKey("valuetype"))
                {
                    Data.Add(attributeName,VPContentValueFactory.Instance.CreateContentValue(newValue, 
                        (EVPValueType)Enum.Parse(typeof(EVPValueType),Data["valuetype"].Value.ToString())));
                }
                else
                {
                    Data.Add(attributeName, VPContentValueFactory.Instance.CreateContentValue(newValue));
                }
            }
            else
            {                
                attributChanged = !this.AreEqual(Data[attributeName].Value, newValue, attributeName);
                // With debug messages on, the profiler counter counts real changes made while the
                // owner is not Loading.
                if (attributChanged && Owner.Status != EVPItemStatus.Loading && VPItemDataSaveProfiler.Instance.IsDebugMessagesEnable)
                {
                    VPItemDataSaveProfiler.Instance.SetStatusCounter++;
                }                
                // An equal value is not rewritten, so writing the same value again leaves Status
                // alone.
                if (attributChanged)
                {
                    Data[attributeName].Value = newValue;
                }
            }
            if (!attributChanged)
            {
                return;
            }

            // Created wins over Changed: once the owner or this record is Created, later changes
            // keep Created instead of downgrading to Changed.
            if (Owner.Status == EVPItemStatus.Created || Status == EVPItemStatus.Created)
            {
                Status = EVPItemStatus.Created;
            }
            else
            {
                Status = EVPItemStatus.Changed;
            }
        }

        /// <summary>
        /// Two byte arrays are compared element by element, so {1,2} and {1,3} differ at index 1
        /// while two distinct {1,2} arrays are equal. All other pairs use object.Equals.
        /// </summary>
        private bool AreEqual(object value, object newValue, string property)
        {
            var valueBytes = value as byte[];
            if (valueBytes != null && newValue is byte[])
            {
                var oldBytes = valueBytes;
                var newBytes = (byte[])newValue;
                if (oldBytes.Length != newBytes.Length)
                {
                    return false;
                }
                return !oldBytes.Where((t, i) => t != newBytes[i]).Any();
            }
            return object.Equals(value, newValue);
        }

        /// <summary>
        /// UnKnown lets the factory infer the type. An existing key keeps its entry and goes
        /// through the two-argument SetValue for comparison and status.
        /// </summary>
        public void SetValue(string attributeName, object newValue, EVPValueType valueType)
        {
            if (string.IsNullOrEmpty(attributeName))
            {
                return;
            }
            if (!Data.ContainsKey(attributeName))
            {
                // The entry is created with the requested type only if the key is missing; a new
                // key counts as a change unless the owner is Loading or New, as in SetValue.
                Data.Add(attributeName, valueType != EVPValueType.UnKnown ? VPContentValueFactory.Instance.CreateContentValue(newValue, valueType) : VPContentValueFactory.Instance.CreateContentValue(newValue));
                if (Owner.Status != EVPItemStatus.Loading && Owner.Status != EVPItemStatus.New)
                {
                    // Applies the same Created-over-Changed rule as the two-argument SetValue.
                    Status = Owner.Status == EVPItemStatus.Created || Status == EVPItemStatus.Created ? EVPItemStatus.Created : EVPItemStatus.Changed;
                }
                return;
            }
            SetValue(attributeName, newValue);
        }

        /// <summary>
        /// Writes without comparison or status change, so neither this record nor the owner is
        /// marked Changed. A null value is stored as an empty string.
        /// </summary>
        public void SetDefaultValue(string attributeName, object newValue)
        {
            if (newValue == null)
            {
                newValue = string.Empty;
            }
            if (!string.IsNullOrEmpty(attributeName))
            {
                if (!Data.ContainsKey(attributeName))
                {
                    // Here a new "value" entry is typed by casting the stored valuetype value
                    // directly to EVPValueType.
                    if ((attributeName == "value") && Data.ContainsKey("valuetype"))
                    {
                        Data.Add(attributeName, VPContentValueFactory.Instance.CreateContentValue(newValue, (EVPValueType)Data["valuetype"].Value));
                    }
                    else
                    {
                        Data.Add(attributeName, VPContentValueFactory.Instance.CreateContentValue(newValue));
                    }
                }
                else
                {
                    Data[attributeName].Value = newValue;
                }
            }
        }

        /// <summary>
        /// Fills a caller-supplied target and returns it. Its value map is replaced by clones of
        /// each entry, attributes are added only for names the target lacks, and sub-records are
        /// added with Dictionary.Add, which throws if a key already exists in target.SubData. The
        /// target ends Created, which also marks its owner Changed unless that owner is Created.
        /// </summary>
        public VPItemDataContent Clone(VPItemDataContent target)
        {
            target.Data = new Dictionary<string, IVPContentValue>(Data.ToDictionary(contentValue => contentValue.Key, contentValue => contentValue.Value.Clone()));
            // The target's attribute set is rebound to the target's owner, and this record's
            // ParentContext is copied across.
            target.Attributs.Owner = target.Owner;
            target.Attributs.ParentContext = Attributs.ParentContext;
            foreach (var attribut in Attributs.Data)
            {
                if (!target.Attributs.Data.ContainsKey(attribut.Key))
                {
                    // Setting Status to Created in the initializer already reads that new record's
                    // Owner, so target.Owner must be non-null.
                    target.Attributs.Data.Add(attribut.Key, attribut.Value.Clone(new VPItemDataContent(target.Owner) { Status = EVPItemStatus.Created }));
                }
            }
            foreach (var item in SubData)
            {
                target.SubData.Add(item.Key, item.Value.Clone(new VPItemDataContent(target.Owner) { Status = EVPItemStatus.Created }));
            }
            target.Status = EVPItemStatus.Created;
            return target;
        }

        public void Dispose()
        {
            // Owner is cleared first; Attributs and each sub-record then clear their own owners
            // and maps, and SubData is emptied last.
            Owner = null;
            Data?.Clear();
            Attributs?.Dispose();
            if (SubData == null)
            {
                return;
            }
            foreach (var subData in SubData)
            {
                subData.Value.Dispose();
            }
            SubData.Clear();
        }

    }
}
