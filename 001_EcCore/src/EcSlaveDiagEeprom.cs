using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using EcResources;
using EcEniEngine;
using EcMasterDotNet;
using Logger = EcResources.Logger;

namespace EcCore
{
    //!
    /*!
    This Class provide's access to all resources of an EcSlave, you can create it by using the
    static Create method with the slave as input parameter.
    */
    public class EcSlaveDiagEeprom
    {

        #region Private Properties

        private readonly EcSlave _slave;

        /// <summary>
        /// Together these describe the area read by Read: 134 words from word 0, plus 4 extra in
        /// the request.
        /// </summary>
        private const ushort EepromOffset = 0;
        private const ushort EepromLength = 134;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        public byte[] Data { get; set; }

        /// <summary>
        /// Gets the entries.
        /// </summary>
        /// <value>
        /// The entries.
        /// </value>
        public ReadOnlyCollection<Entry> Entries { get; private set; }

        #endregion

        #region Constructor

        private EcSlaveDiagEeprom(EcSlave slave)
        {
            _slave = slave;
            Entries = new List<Entry>().AsReadOnly();
        }

        /// <summary>
        /// Creates the specified slave.
        /// </summary>
        /// <param name="slave">The slave.</param>
        /// <returns></returns>
        public static EcSlaveDiagEeprom Create(EcSlave slave)
        {
            if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveEeprom: slave is null!")) return null;

            return new EcSlaveDiagEeprom(slave);
        }

        #endregion

        #region Public method(s)

        /// <summary>
        /// Reads this instance.
        /// </summary>
        /// <returns></returns>
        public bool Read()
        {
            var eeprom = this;

            byte[] data;
            // The extra 4 on the length is added here only; the entry map is then laid over the
            // returned bytes.
            if (!_slave.Device.MasterUnit.ReadSlaveEeprom(_slave.Address, EepromOffset, EepromLength + 4, out data))
                return false;

            eeprom.Data = data;

            var items = EepromData.CreateItems();

            // Data is stored even when no map is available, in which case Entries keeps its
            // previous contents.
            if (data == null
                || items == null || items.Count == 0)
                return true;

            var entries = new List<Entry>();
            // Entries come out in offset order; an offset matching no item adds nothing, and only
            // the first item per offset is used.
            for (ushort pos = 0; pos < data.Length; ++pos)
            {
                foreach (var item in items)
                {
                    if (item.Offset == pos)
                    {
                        var newItem = new Entry()
                        {
                            Parent = eeprom,
                            Offset = item.Offset,
                            Length = item.Length,
                            Name = item.Name,
                            Value = EcTypeConverter.ReadItemValue(data, item.Offset * 2, 0, item.Length, item.Type, false),
                            ReadOnly = item.ReadOnly,
                            Type = item.Type
                        };
                        newItem.ValueAsString = EcTypeConverter.ConvertNumericValueToString(newItem.Value, item.Length);
                        entries.Add(newItem);

                        break;
                    }
                }
            }

            Entries = entries.AsReadOnly();

            return true;
        }
        #endregion

        /// <summary>
        /// Writes the specified eeprom entry.
        /// </summary>
        /// <param name="eepromEntry">The eeprom entry.</param>
        /// <param name="newValue">The new value.</param>
        /// <returns></returns>
        public bool Write(Entry eepromEntry, object newValue)
        {
            // Encodes within the last read image, so Read must have succeeded first or Data is
            // null.
            var bytesToWrite = EcTypeConverter.WriteItemValue(eepromEntry.Parent.Data, eepromEntry.Offset * 2, 0, eepromEntry.Length,
                eepromEntry.Type, newValue.ToString());
            if (bytesToWrite != null)
            {
                // The offset passed is the word offset, not the byte position used for encoding.
                return _slave.Device.MasterUnit.WriteSlaveEeprom(_slave.Address, (ushort)eepromEntry.Offset, bytesToWrite);
            }
            return false;
        }

        /// <summary>
        /// Read a complete eeprom.
        /// For Decimal dataSize = 8 * dataSize == byte to read.
        /// </summary>
        /// <param name="wEepromStartOffset">The eeprom start address.</param>
        /// <param name="dataSize">Size of the data.</param>
        /// <param name="data">The data.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns></returns>
        public bool ReadCompleteEeprom(ushort wEepromStartOffset, uint dataSize, out byte[] data, uint timeout)
        {
            return _slave.Device.MasterUnit.ReadSlaveEeprom(_slave.Address, wEepromStartOffset, dataSize, out data,
                timeout);
        }

        /// <summary>
        /// Write a complete eeprom.
        /// </summary>
        /// <param name="wEepromStartOffset">The eeprom start address.</param>
        /// <param name="data">The data.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns></returns>
        public bool WriteCompleteEeprom(ushort wEepromStartOffset, byte[] data, uint timeout)
        {
            return _slave.Device.MasterUnit.WriteSlaveEeprom(_slave.Address, wEepromStartOffset, data, timeout);
        }

        /// <summary>
        /// Read the slave alias address from EEPROM.
        /// </summary>
        /// <param name="address">The alias address.</param>
        /// <returns></returns>
        public bool ReadStationAliasAddress(out ushort address)
        {
            address = 0;

            byte[] data;
            const ushort eepromOffset = 0x04;  //offset address for station alias address
            const ushort eepromLength = 0x04;  //length of area to read. SlaveStationAliasAddress + checksum = 2 x UINT16 = 4 bytes
            if (!_slave.Device.MasterUnit.ReadSlaveEeprom(_slave.Address, eepromOffset, eepromLength, out data))
                return false;

            // The alias is the first 16 bits of the four bytes read; the checksum word after it is
            // ignored.
            address = (ushort)EcTypeConverter.ReadItemValue(data, 0, 0, 16, "UINT", false);

            return true;
        }

        /// <summary>
        /// Write the slave alias address to the EEPROM.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns></returns>
        public bool WriteStationAliasAddress(ushort address)
        {
            return _slave.Device.WriteIdentificationValueToEeprom(_slave, address);
        }

        #region Private structs/enums
        internal class EepromData
        {
            /// <summary>
            /// Cached for the process after the first successful parse; a missing resource is
            /// retried on each call.
            /// </summary>
            private static List<Item> _items;

            public class Item
            {
                public string Name;
                public uint Offset;
                public uint Length;
                public string Type;
                public bool ReadOnly;
            }

            #region Public create item methods

            public static List<Item> CreateItems()
            {
                if (_items != null)
                    return _items;

                Stream stream = EcResourcesHelper.GetEmbeddedResourceStream("Others", "Eeprom.xml");
                if (stream == null)
                    return null;

                //--- Create items ---
                List<Item> items = new List<Item>();

                try
                {
                    using (var reader = XmlReader.Create(stream))
                    {
                        reader.MoveToContent();

                        Item item = null;
                        string lastReadKey = null;
                        while (reader.Read())
                        {
                            switch (reader.NodeType)
                            {
                            case XmlNodeType.Element:
                            {
                                if (reader.Name.Equals("entry"))
                                {
                                    item = new Item();
                                    items.Add(item);
                                }
                                else
                                {
                                    lastReadKey = reader.Name;
                                }
                            }
                                break;
                            case XmlNodeType.Text:
                            {
                                if (lastReadKey != null && item != null)
                                {
                                    UpdateItem(lastReadKey, reader.Value, item);
                                }

                                lastReadKey = null;
                            }
                                break;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A parse error keeps whatever items were read before it, and they are still
                    // cached.
                    Logger.InternalError.Assert(false, e.Message);
                }

                //--- Update position and length ---
                uint wordPosition = 0;
                foreach (var item in items)
                {
                    item.Offset = wordPosition;
                    // Length is in bits, so a 2-byte item has Length 16 and advances 16/8/2 = 1
                    // word; a 1-byte item advances 0 words.
                    uint byteLength = item.Length/8/2;
                    wordPosition += byteLength;
                }

                _items = items;

                return _items;
            }
            #endregion

            #region Private methods

            static void UpdateItem(string lastKey, string xmlReaderValue, Item item)
            {
                if (lastKey.Equals("name"))
                {
                    item.Name = xmlReaderValue;
                }
                else if (lastKey.Equals("length"))
                {
                    // The resource gives lengths in bytes; they are stored here as bits.
                    item.Length = (uint)EcTypeConverter.ConvertNum(xmlReaderValue, false) * 8;
                    item.Type = EcTypeConverter.GenerateTypeByLength(item.Length);
                }
                else if (lastKey.Equals("access"))
                {
                    // Anything other than exactly "w" is treated as read-only.
                    item.ReadOnly = !xmlReaderValue.Equals("w");
                }
            }
            #endregion
        }
        /// <summary>
        /// Holds an sii eeprom entry
        /// </summary>
        public class Entry
        {
            /// <summary>
            /// Gets the parent.
            /// </summary>
            /// <value>
            /// The parent.
            /// </value>
            internal EcSlaveDiagEeprom Parent { get;  set; }

            /// <summary>
            /// Gets the name.
            /// </summary>
            /// <value>
            /// The name.
            /// </value>
            public string Name { get;set; }

            /// <summary>
            /// Gets the type.
            /// </summary>
            /// <value>
            /// The type.
            /// </value>
            public string Type { get; set; }

            /// <summary>
            /// Gets the offset.
            /// </summary>
            /// <value>
            /// The offset.
            /// </value>
            public uint Offset { get; set; }

            /// <summary>
            /// Gets the length.
            /// </summary>
            /// <value>
            /// The length.
            /// </value>
            public uint Length { get; set; }

            /// <summary>
            /// Gets a value indicating whether [read only].
            /// </summary>
            /// <value>
            /// <c>true</c> if [read only]; otherwise, <c>false</c>.
            /// </value>
            public bool ReadOnly { get;  set; }

            /// <summary>
            /// Gets the value.
            /// </summary>
            /// <value>
            /// The value.
            /// </value>
            public object Value { get; set; }

            /// <summary>
            /// Gets the value as string.
            /// </summary>
            /// <value>
            /// The value as string.
            /// </value>
            public string ValueAsString { get; set; }
        }
        #endregion
    }
}
