/*
 * Builds an online SoE object dictionary for a slave by turning each object of the offline
 * dictionary, made from the slave's ENI data, into a new object that points back to this
 * dictionary. CreateForSlave is the entry point. The nested creator reads the app instance and
 * master unit from the slave's device. It returns null when the argument check fails, when there
 * is no master unit, or when the offline dictionary cannot be built. Each object later reads the
 * master unit and station address through its back reference when it reads from or writes to the
 * device.
 */
using System.Collections.Generic;
using EcEniEngine;
using EcResources.Logger;
using Logger = EcResources.Logger;

namespace EcCore
{
    internal class EcSoeOd
    {
        private readonly EcEniSoeOd _offlineOd;

        /// <summary>
        /// Keyed by object index, so enumeration runs in ascending index order whatever order the
        /// offline objects came in.
        /// </summary>
        public SortedDictionary<uint, EcSoeOdObject> Objects { get; private set; }

        public EcAppInstance AppInstance { get; set; }
        public uint SlaveStationAddress { get; private set; }
        public EcMasterUnit MasterUnit { get; private set; }

        private EcSoeOd(EcAppInstance appInstance, uint slaveStationAddress, EcMasterUnit masterUnit,
                        EcEniSoeOd offlineOd)
        {
            Objects           = new SortedDictionary<uint, EcSoeOdObject>();
            AppInstance       = appInstance;
            SlaveStationAddress = slaveStationAddress;
            MasterUnit        = masterUnit;
            _offlineOd        = offlineOd;
        }
        
        /// <summary>
        /// The device and address passed to the creator come from the same slave that is then
        /// handed to CreateMixedOd, so the station address and the ENI data describe one device.
        /// </summary>
        public static EcSoeOd CreateForSlave(EcSlave slave, bool loadIndicesOnly = false)
        {
            var creator = new EcSoeOdCreator(slave.Device, slave.Address);
            return creator.CreateMixedOd(slave, loadIndicesOnly);
        }
        
        private class EcSoeOdCreator
        {
            private readonly EcDevice _device;
            private readonly uint _stationAddress;

            public EcSoeOdCreator(EcDevice device, uint stationAddress)
            {
                _device = device;
                _stationAddress = stationAddress;
            }
            
            public EcSoeOd CreateMixedOd(EcSlave slave, bool loadIndicesOnly = false)
            {
                if (Logger.InternalError.AssertArgument(slave != null, "CreateMixedOd: slave is null!")) return null;

                var appInstance = _device.AppInstance;
                var masterUnit = _device.MasterUnit;

                // Without a master unit the online objects could never read or write, so no
                // dictionary is built at all.
                if (masterUnit == null) return null;

                // Create offline mixed dictionary
                var offlineOd = new EcEniSoeOdCreator(slave.EniSlave).CreateOd(loadIndicesOnly);

                if (offlineOd == null)
                    return null;

                // Create online mixed dictionary
                var onlineOd = new EcSoeOd(appInstance, _stationAddress, masterUnit, offlineOd);

                // Instantiate mixed OD
                foreach (var offlineOdObj in offlineOd.Objects)
                {
                    // Each copy gets the new dictionary as its owner before it is filled, which
                    // gives it the master unit and station address used by its read and write
                    // calls.
                    var odObj = new EcSoeOdObject(onlineOd);
                    
                    odObj.CreateFrom(offlineOdObj.Value, loadIndicesOnly);

                    // The offline key is reused unchanged, so a lookup by index finds the matching
                    // entry in both dictionaries.
                    onlineOd.Objects.Add(offlineOdObj.Key, odObj);
                }

                return onlineOd;
            }
        }
    }
}
