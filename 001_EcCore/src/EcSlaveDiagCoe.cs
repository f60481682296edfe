using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EcResources;
using EcEniEngine;
using EcMasterDotNet;
using Logger = EcResources.Logger;


namespace EcCore
{
    //!
    /*!
    This Class provide's access to all resources of a CoE slave, you can create it by using the
    static Create method with the slave as input parameter.
    */
    public class EcSlaveDiagCoe
    {
        /// <summary>
        /// Exactly one of _device and _slave is set, chosen by Create or CreateForDevice; the other
        /// is null.
        /// </summary>
        private readonly EcDevice _device;
        private readonly EcSlave _slave;
        //the containing current state
        private EcCoeOd _coeOd;

        #region Private Properties

        private SortedDictionary<uint, EcCoeOdObject> OdObjects { get; set; }

        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the OD entries.
        /// </summary>
        public ReadOnlyCollection<OdEntry> OdEntries { get; set; }
        #endregion

        #region Constructor

        private EcSlaveDiagCoe(EcDevice device, EcSlave slave)
        {
            _device = device;
            _slave = slave;
            OdEntries = new List<OdEntry>().AsReadOnly();
        }

        #endregion

        #region Public methods

        public static EcSlaveDiagCoe Create(EcSlave slave)
        {
            if (Logger.InternalError.AssertArgument(slave != null, "EcSlaveDiagCoe: slave is null!")) return null;

            // A slave-backed instance; Read, Write and ExportOd depend on _slave and so need this
            // path.
            return new EcSlaveDiagCoe(null, slave);
        }

        public static EcSlaveDiagCoe CreateForDevice(EcDevice device)
        {
            if (Logger.InternalError.AssertArgument(device != null, "EcSlaveDiagCoe: device is null!")) return null;

            // A device-backed instance has no slave, so only the dictionary reading and value
            // update paths apply to it.
            return new EcSlaveDiagCoe(device, null);
        }

        /// <summary>
        /// Reads data from one subindex of an object in the master's sdo info service cache.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="subIndex">The sub index.</param>
        /// <param name="size">The size.</param>
        /// <param name="completeAccess">if set to <c>true</c> the complete object is read using one mailbox transaction.</param>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public bool Read(uint index, uint subIndex, uint size, bool completeAccess, out byte[] data)
        {
            // Index and subindex are cut to 16 and 8 bits, so higher bits are silently dropped,
            // for example 0x1_1000 becomes 0x1000.
            if (_slave.Device.MasterUnit.SdoUpload(_slave.Address, (ushort)index, (byte)subIndex, size, completeAccess, out data))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes data to one subindex of an object in the master's sdo info service cache.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="subIndex">The sub index.</param>
        /// <param name="size">The size.</param>
        /// <param name="completeAccess">if set to <c>true</c> the complete object is written using one mailbox transaction.</param>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public bool Write(uint index, uint subIndex, uint size, bool completeAccess, byte[] data)
        {
            // The size argument is not forwarded; the length written comes from data.
            if (_slave.Device.MasterUnit.SdoDownload(_slave.Address, (ushort)index, (byte)subIndex, completeAccess, data))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the od enties, this function has only an effect on the access to OD entry values, use UpdateValuesOfOdEntry() for read values.
        /// </summary>
        /// <param name="mixedOd">if set to <c>true</c> the OD is copped from ECAT and merged with the existing on in the eni file.</param>
        /// <param name="loadIndicesOnly">if set to <c>true</c> the subindices are not read.</param>
        /// <returns></returns>
        public bool ReadOdEnties(bool mixedOd, bool loadIndicesOnly)
        {
            // A slave at or below Init is refused before any mailbox access; a device-backed
            // instance skips this check.
            if (_slave != null
                && _slave.Device.MasterUnit.GetSlaveStateByAddressFromCache((ushort)_slave.Address) <= EcEtherCatState.EInit)
                return false;

            // Returns an empty map when no dictionary could be built, which leaves OdEntries empty
            // while still reporting success.
            var odObjects = CreateItems(_device, _slave, mixedOd, loadIndicesOnly);

            var odEntries = new List<OdEntry>();
            foreach (var pair in odObjects)
            {
                var odEntry = new OdEntry
                {
                    Name = pair.Value.Name,
                    Index = pair.Value.Index,
                    CoeOdObject = pair.Value
                };

                foreach (var subPair in pair.Value.Entries)
                {
                    var odSubEntry = subPair.Value;
                    // Each sub entry snapshots the converted value at this moment; later updates
                    // to CoeOdObject do not refresh Value or ValueAsString.
                    var subEntry = new OdSubEntry()
                    {
                        Parent = odEntry,
                        Name = odSubEntry.Name,
                        SubIndex = odSubEntry.SubIndex,
                        Value = EcTypeConverter.ConvertCoeOdEntry(subPair.Value),
                        EnumValues = EcTypeConverter.ConvertEnumConstants(subPair.Value),
                        ValueAsString = EcTypeConverter.ConvertCoeOdEntryToString(subPair.Value),
                        TypeAsString = EcTypeConverter.ConvertCoeOdEntryToType(subPair.Value),
                        Flags = EcEniSlaveCoe.ConvertFlags(odSubEntry.Flags),
                        FlagsAsString = odSubEntry.Flags.ToString(),
                        CoeOdObject = subPair.Value
                    };

                    odEntry.SubEntries.Add(subEntry);
                }

                odEntries.Add(odEntry);
            }

            // Replaced as a whole so readers holding the previous collection keep a consistent
            // view.
            OdEntries = odEntries.AsReadOnly();

            return true;
        }

        private SortedDictionary<uint, EcCoeOdObject> CreateItems(EcDevice device, EcSlave slave, bool mixedOd, bool loadIndicesOnly)
        {
            // The dictionary is created only once, so mixedOd and loadIndicesOnly take effect only
            // on the first call.
            if (OdObjects == null)
            {
                if (slave != null)
                    _coeOd = EcCoeOd.CreateForSlave(slave, mixedOd, loadIndicesOnly);
                else
                    _coeOd = EcCoeOd.CreateForDevice(device, loadIndicesOnly);

                if (_coeOd != null)
                    OdObjects = _coeOd.Objects;
            }

            if (OdObjects == null)
                return new SortedDictionary<uint, EcCoeOdObject>();

            // Runs on every call, including cached ones, so each read refreshes the entries from
            // the slave.
            foreach (var pair in OdObjects)
            {
                pair.Value.UpdateEntriesFromSlave();
            }

            return OdObjects;
        }

        /// <summary>
        /// Updates the values of od entry.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="onFirstRowExpandOnly">if set to <c>true</c> only sub entry 0x01 is read and other then expanded.</param>
        /// <param name="useProgress">if set to <c>true</c> every sub entry read signals an progress callback instead of an event.</param>
        /// <returns></returns>
        public bool UpdateValuesOfOdEntry(uint index, bool onFirstRowExpandOnly, bool useProgress = false)
        {
            // Returns false when ReadOdEnties has not yet built the dictionary.
            return _coeOd != null && _coeOd.UpdateSubIndices(index, onFirstRowExpandOnly, useProgress);
        }

        /// <summary>
        /// Writes the od entry using an SDO transaction.
        /// </summary>
        /// <param name="subEntry">The sub entry.</param>
        /// <param name="valueToWrite">The value to write.</param>
        /// <param name="errorCode">The error code received by the CoE write access.</param>
        /// <param name="errorText">The error text received by the CoE write access.</param>
        /// <returns></returns>
        public bool WriteOdEntry(OdSubEntry subEntry, object valueToWrite, out uint errorCode, out string errorText)
        {
            errorCode = 0;
            errorText = "";

            if (Logger.InternalError.AssertArgument(subEntry != null, "UpdateEntryToSlave: subEntry is null!")) return false;

            // A null result means the value could not be converted; nothing is then changed or
            // sent.
            var coeOdValue = EcTypeConverter.CreateNewCoeOdValue(subEntry.CoeOdObject, valueToWrite);
            if (coeOdValue != null)
            {
                // The cached raw value is set before the transfer and stays set even when the
                // slave rejects the write.
                subEntry.CoeOdObject.Value.RawValue = coeOdValue.RawValue;

                return subEntry.CoeOdObject.UpdateEntryToSlave(out errorCode, out errorText);
            }
            return false;
        }


        /// <summary>
        /// Exports the od data to a xml in CoESchema.xsd
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        public bool ExportOd(string fileName)
        {
            // Always performs a fresh full read first, with no mixing and with subindices.
            if (!ReadOdEnties(false, false))
                return false;

            //convert od
            var list = OdEntries.Select(odEntry => odEntry.CoeOdObject).Cast<EcEniCoeOdObject>().ToList();

            _slave.EniSlave.CoeData.ExportOd(list, fileName);

            return true;
        }

        #endregion

        #region Public structures

        /// <summary>
        /// Holds an CoE OD entry with all sub entries
        /// </summary>
        public class OdEntry
        {
            /// <summary>
            /// Gets the Coe OD object.
            /// </summary>
            /// <value>
            /// The Coe OD object.
            /// </value>
            internal EcCoeOdObject CoeOdObject { get; set; }

            /// <summary>
            /// Gets the name.
            /// </summary>
            /// <value>
            /// The name.
            /// </value>
            public string Name { get;  set; }

            /// <summary>
            /// Gets the index.
            /// </summary>
            /// <value>
            /// The index.
            /// </value>
            public uint Index { get; set; }
            /// <summary>
            /// Gets the sub indices.
            /// </summary>
            /// <value>
            /// The sub indices.
            /// </value>
            public List<OdSubEntry> SubEntries { get; set; }

            public OdEntry()
            {
                SubEntries = new List<OdSubEntry>();
            }

            public override string ToString()
            {
                // Shows index in hex, name and sub entry count, for example "0x1000:Device type
                // (1)".
                return string.Format("0x{0:X}:{1} ({2})", Index, Name, SubEntries.Count);
            }
        }

        /// <summary>
        /// Holds an CoE OD entry's sub entry
        /// </summary>
        public class OdSubEntry
        {
            /// <summary>
            /// Gets the Coe OD object.
            /// </summary>
            /// <value>
            /// The Coe OD object.
            /// </value>
            internal EcEniCoeOdEntry CoeOdObject { get; set; }

            /// <summary>
            /// Gets the parent.
            /// </summary>
            /// <value>
            /// The parent.
            /// </value>
            public OdEntry Parent { get;  set; }

            /// <summary>
            /// Gets the name.
            /// </summary>
            /// <value>
            /// The name.
            /// </value>
            public string Name { get; set; }
            /// <summary>
            /// Gets the sub index.
            /// </summary>
            /// <value>
            /// The sub index.
            /// </value>
            public uint SubIndex { get; set; }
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

            /// <summary>
            /// Gets the type.
            /// </summary>
            /// <value>
            /// The type.
            /// </value>
            public string TypeAsString { get; set; }

            /// <summary>
            /// Gets the flags.
            /// </summary>
            /// <value>
            /// The flags.
            /// </value>
            public List<EcEniSlaveCoe.ECoeOdFlags> Flags { get; set; }

            /// <summary>
            /// Gets the flags by string.
            /// </summary>
            /// <value>
            /// The flags by string.
            /// </value>
            public string FlagsAsString { get; set; }

            /// <summary>
            /// Gets the enum values.
            /// </summary>
            /// <value>
            /// The enum values.
            /// </value>
            public IEnumerable<EcEniCoeOdEnumConstant> EnumValues { get; set; }

            public override string ToString()
            {
                // Subindex is padded to two decimal digits, for example "03 Name (UINT)".
                return string.Format("{0:D2} {1} ({2})", SubIndex, Name, TypeAsString);
            }
        }

        #endregion

    }
}
