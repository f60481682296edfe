using System;
using System.Collections.Generic;

namespace EcEniEngine
{
    /// <summary>
    /// Relocated modules by module and slot number, so a module in a slot is built once.
    /// </summary>
    internal class EcConfigModulesCache
    {
        /// <summary>
        /// The key is the module object and the slot number only. A later call with a different
        /// slot description for the same key returns the first copy.
        /// </summary>
        readonly Dictionary<Tuple<EcInfoModule, uint>, EcConfigModule> _modules = new Dictionary<Tuple<EcInfoModule, uint>, EcConfigModule>();

        public int Count
        {
            get { return _modules.Count; }
        }

        public EcConfigModule Get(EcInfoModule module, EcInfoSlot slot, uint slotNr)
        {
            var key = Tuple.Create(module, slotNr);
            EcConfigModule data;
            if (!_modules.TryGetValue(key, out data))
            {
                data = new EcConfigModule(module, slot, slotNr);
                _modules.Add(key, data);
            }
            return data;
        }

        public void Clear()
        {
            _modules.Clear();
        }

        /// <summary>
        /// Entries of the other cache replace those with an equal key. The module objects are
        /// shared, not copied.
        /// </summary>
        public void CopyFrom(EcConfigModulesCache other)
        {
            if (other == null || ReferenceEquals(other, this))
                return;
            foreach (var entry in other._modules)
                _modules[entry.Key] = entry.Value;
        }

        /// <summary>
        /// Drops the modules that no slave uses anymore.
        /// </summary>
        public void Repack(ICollection<EcInfoModule> usedModules)
        {
            // Keys are collected first, because removing from the dictionary while enumerating it
            // throws.
            var unused = new List<Tuple<EcInfoModule, uint>>();
            foreach (var key in _modules.Keys)
                if (!usedModules.Contains(key.Item1))
                    unused.Add(key);
            foreach (var key in unused)
                _modules.Remove(key);
        }
    }
}
