/*
 * Creates and caches VPDeviceParameterModel instances for slaves and their slot modules in one
 * static table, and keeps that table in step when modules move or are removed, or slaves are
 * removed. Slave models are keyed by the EcSlave itself. Module models are keyed by a
 * VPModuleInformation holding the owner slave and slot number, so a module's entry is found by
 * slave and slot rather than by the module object. GetParameterModel returns a cached model or
 * builds, initializes and stores a new one, and the public getters only forward to it.
 */
using EcCore;
using EcEniEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.ModuleParameter
{
    public static class VPParameterModelFactory
    {
        public static VPSystem.VPObjects.VPElements.IElemParameterConfiguration
            GetParameterConfiguration(EcSlave ownerSlave, EcConfigSlotModulePair module)
        {
            VPDeviceParameterModel parameterModel = GetModuleParameterModel(ownerSlave, module);

            return parameterModel != null ? parameterModel.ParameterConfiguration : null;
        }

        public static VPSystem.VPObjects.VPElements.IElemParameterConfiguration
            GetSlaveParameterConfiguration(EcSlave ownerSlave)
        {
            VPDeviceParameterModel parameterModel = GetModuleParameterModel(ownerSlave, null);

            return parameterModel != null ? parameterModel.ParameterConfiguration : null;
        }

        public static VPDeviceParameterModel GetModuleParameterModel(EcSlave ownerSlave, EcConfigSlotModulePair module)
        {
            return GetParameterModel(ownerSlave, module);
        }

        public static VPDeviceParameterModel GeSlaveParameterModel(EcSlave ownerSlave)
        {
            return GetParameterModel(ownerSlave, null);
        }

        /// <summary>
        /// Has no Equals or GetHashCode override, so as a key it matches only by reference. Lookups
        /// therefore go through FindModuleParameterModel, and UsedSlotNumber can be changed while
        /// the object is a key.
        /// </summary>
        private class VPModuleInformation
        {
            public uint UsedSlotNumber { get; set; }
            public EcSlave OwnerSlave { get; set; }
        }

        private static readonly Dictionary<object, VPDeviceParameterModel> ModelMappingTable = new Dictionary<object, VPDeviceParameterModel>();

        /// <summary>
        /// Does nothing for objects that are not an EcSlave. If the slave has no cached model of
        /// its own it returns early, and module entries of that slave are then left in place.
        /// </summary>
        public static void RemoveSlave(object device)
        {
            var slave = device as EcSlave;
            if (slave != null)
            {
                if (!ModelMappingTable.ContainsKey(device))
                {
                    return;
                }

                ModelMappingTable.Remove(device);
                // The matches are copied with ToList first, because removing entries while
                // enumerating the dictionary would throw.
                ModelMappingTable.Where(k => k.Key is VPModuleInformation && ((k.Key as VPModuleInformation).OwnerSlave == device)).ToList().ForEach(m =>
                                    {
                                        if (ModelMappingTable.ContainsKey(m.Key))
                                            ModelMappingTable.Remove(m.Key);
                                    });
            }
        }

        /// <summary>
        /// Only renumbers the key, so the same model object stays cached under the new slot. Does
        /// nothing if no model is cached at oldSlotNumber.
        /// </summary>
        public static void ModuleMoved(EcSlave slave, uint oldSlotNumber, uint newSlotNumber)
        {
            KeyValuePair<object, VPDeviceParameterModel> value = FindModuleParameterModel(slave, oldSlotNumber);
            if (value.Key != null)
            {
                (value.Key as VPModuleInformation).UsedSlotNumber = newSlotNumber;
            }
        }

        /// <summary>
        /// With moveSubsequentModulesUp, every later slot of the same slave shifts down by one,
        /// also when the removed slot had no cached model, e.g. removing slot 2 turns slots 3 and
        /// 4 into 2 and 3.
        /// </summary>
        public static void RemoveModule(EcSlave device, uint slotNumber, bool moveSubsequentModulesUp)
        {
            // The entry is removed before renumbering, so a module that moves into slotNumber
            // keeps its model.
            KeyValuePair<object, VPDeviceParameterModel> value = FindModuleParameterModel(device, slotNumber);
            if (value.Key != null)
            {
                ModelMappingTable.Remove(value.Key);
            }
            if (moveSubsequentModulesUp)
            {
                ModelMappingTable.Keys.OfType<VPModuleInformation>()
                                .Where(p => p.OwnerSlave == device && p.UsedSlotNumber > slotNumber)
                                .ToList().ForEach(p => p.UsedSlotNumber--);
            }
        }

        /// <summary>
        /// Returns a default pair with a null Key when the device is null or nothing matches, which
        /// is why callers test Key. If several entries match, the first one wins.
        /// </summary>
        private static KeyValuePair<object, VPDeviceParameterModel> FindModuleParameterModel(EcSlave device, uint slotNumber)
        {
            if (device == null) return new KeyValuePair<object, VPDeviceParameterModel>();

            return ModelMappingTable.Where(k => (k.Key is VPModuleInformation && ((k.Key as VPModuleInformation).UsedSlotNumber == slotNumber) && ((k.Key as VPModuleInformation).OwnerSlave == device))).FirstOrDefault();
        }

        private static VPDeviceParameterModel GetParameterModel(EcSlave ownerSlave, EcConfigSlotModulePair module)
        {
            try
            {
                // A module key is always a new object, so it can never equal an existing key.
                object key = module != null ? new VPModuleInformation { OwnerSlave = ownerSlave, UsedSlotNumber = module.UsedSlotNumber } : (object)ownerSlave;
                if (ownerSlave == null) return null;

                // A slave key is matched by reference to the EcSlave.
                KeyValuePair<object, VPDeviceParameterModel> foundParameterModel = module != null ?
                                        FindModuleParameterModel(ownerSlave, module.UsedSlotNumber)
                    : ModelMappingTable.FirstOrDefault((w => (w.Key == ownerSlave)));

                if (foundParameterModel.Key != null)
                {
                    return foundParameterModel.Value;
                }

                VPDeviceParameterModel result = (module != null) ? new VPDeviceParameterModel(ownerSlave, module) : new VPDeviceParameterModel(ownerSlave);
                // A model whose Initialize fails is not cached, so the next request tries again.
                if (!result.Initialize()) return null;

                // For module keys this check always passes, because the key was just created.
                if (!ModelMappingTable.Keys.Contains(key))
                {
                    ModelMappingTable.Add(key, result);
                }

                return result;
            }
            catch (Exception ecEx)
            {
                // Errors are logged against the module when one was given, otherwise against the
                // slave. The method then returns null instead of rethrowing.
                var slaveOrModule = (object)module ?? ownerSlave;
                VPLoggingFunctions.Error(slaveOrModule, string.Format("Initialize slaves/module parameter configuration failed, sender{0}", slaveOrModule));
                VPLoggingFunctions.Error(slaveOrModule, ecEx);
                if (ecEx.InnerException != null)
                {
                    VPLoggingFunctions.Error(slaveOrModule, ecEx.InnerException);
                }

                return null;
            }
        }
    }
}
