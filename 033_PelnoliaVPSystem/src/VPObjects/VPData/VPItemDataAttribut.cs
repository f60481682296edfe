/*
 * Keeps a set of named content records for one owning item, keyed by each record's "name" value,
 * and fills it either from a data manager load or from direct edits. Init reads the owner's "link"
 * value and, when it is positive, asks the owner's DataManager to load attributes. It passes
 * SetData as the callback, which merges each loaded record into Data. SetValue creates a record
 * with default bookkeeping fields when the definition name is missing, then writes through that
 * record so the record's own change tracking runs. Dispose releases every record and clears the
 * dictionary.
 */
namespace Pelnolia.VPSystem.VPObjects.VPData
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using VPTypes.Enumeration;
    using VPManagement;
    using VPException;

    public class VPItemDataAttribut : IVPWriteableObject, IVPReadableObject, IDisposable
    {
        public enum EVPAttributContext
        {
            Content,
            Definition,
            Config
        }

        public Dictionary<string, VPItemDataContent> Data { get; private set; }

        /// <summary>
        /// Builds a new Collection on every read by copying the dictionary keys, so callers can
        /// change the result without touching Data.
        /// </summary>
        public Collection<string> KeyCollection
        {
            get
            {
                var dictionaryKeys = Data.Keys;
                var collection = new Collection<string>();
                foreach (var key in dictionaryKeys)
                {
                    collection.Add(key);
                }
                return collection;
            }
        }

        public IVPItemDataObject Owner { get; set; }

        public EVPAttributContext ParentContext { get; set; }

        public EVPItemStatus Status { get; set; }

        public VPItemDataAttribut(IVPItemDataObject owner)
        {
            Status = EVPItemStatus.Unchanged;
            ParentContext = EVPAttributContext.Content;
            Data = new Dictionary<string, VPItemDataContent>();
            Owner = owner;
        }

        /// <summary>
        /// Returns false only when a VPSystemException escapes the load. With no owner, no
        /// accessor, or a link of zero or less, it does nothing and still returns true.
        /// </summary>
        public bool Init()
        {
            try
            {
                if (Owner != null && Owner.Accessor != null)
                {
                    var attributId = Owner.Data.GetValue<int>("link");
                    if (attributId > 0)
                    {
                        // Records come back through the SetData callback, not through a return
                        // value.
                        Owner.DataManager.LoadAttribut(Owner.Accessor,
                            VPAccessorDataContext.EVPDataSourceSubContext.UnKnown,
                            null, attributId, SetData);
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
        /// Adds or replaces by the record's "name" value, so a later record with the same name
        /// overwrites the earlier one; a null record is ignored.
        /// </summary>
        public void AppendData(VPItemDataContent data)
        {
            if (data != null)
            {
                var name = data.GetValue("name");
                if (Data.ContainsKey(name))
                {
                    Data[name] = data;
                }
                else
                {
                    Data.Add(name, data);
                }
            }
        }

        public void SetData(IVPDataAttribut data)
        {
            if (data != null)
            {
                // Every merged record overwrites ParentContext, so the context of the last one
                // wins.
                ParentContext = (EVPAttributContext)data.ParentContext;
                // An existing record is updated in place, so references already handed out keep
                // seeing the new values; otherwise a new record is built from the incoming data.
                if (Data.ContainsKey(data.Name))
                {
                    Data[data.Name].SetData(data);
                }
                else
                {
                    Data.Add(data.Name, new VPItemDataContent(Owner, data));
                }
            }
        }

        public VPItemDataContent GetValue(string definitionName)
        {
            VPItemDataContent data;            
            if (Data.TryGetValue(definitionName, out data))
            {
                return data;
            }

            // A missing name yields a fresh empty record that is not added to Data, so writes to
            // it do not reach this set.
            return new VPItemDataContent(Owner);
        }

        public string GetValue(string definitionName, string attributeName)
        {
            var data = GetValue(definitionName);
            // A missing definition gives an empty record, and a missing attribute in that record
            // gives an empty string.
            return (data == null) ? string.Empty : data.GetValue(attributeName);
        }

        public void SetValue(string definitionName, string attributeName, object newValue)
        {
            if (!string.IsNullOrEmpty(attributeName))
            {
                VPItemDataContent data;
                // For an unknown definition, the new record gets an empty id, link 0, the owner's
                // DataLink as owner link, a value type derived from newValue and a newly generated
                // resource id.
                if (!Data.TryGetValue(definitionName, out data))
                {
                    data = new VPItemDataContent(Owner);

                    data.SetValue("name", definitionName);
                    data.SetValue(attributeName, newValue);

                    data.SetValue("id",Guid.Empty);
                    data.SetValue("link", 0);
                    data.SetValue("ownerlink", Owner.DataLink);
                    data.SetValue("valuetype", (byte)VPDataConvertFunction.GetValueType(newValue));

                    data.SetValue("ressourcenId",  Guid.NewGuid());
                    data.SetValue("ressourcenLink", 0);
                    data.SetValue("ressourcenTag", "id");
                    data.SetValue("ressourcenTagId", 0);

                    // AppendData keys the record by the "name" set above, which equals
                    // definitionName.
                    this.AppendData(data);
                }
                // For an existing record this is the only write, and it drives that record's
                // status tracking.
                data?.SetValue(attributeName, newValue);
            }
        }

        public void Dispose()
        {
            // Owner is dropped first, and each record is disposed before the dictionary is
            // cleared.
            Owner = null;
            if (Data == null)
            {
                return;
            }
            foreach (var dataItem in Data)
            {
                dataItem.Value.Dispose();
            }
            Data.Clear();
        }
    }
}
