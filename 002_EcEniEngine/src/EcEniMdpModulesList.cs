using System.Collections.Generic;
using System.Linq;

namespace EcEniEngine
{
    /// <summary>
    /// The modules of a modular device grouped by module class.
    /// </summary>
    public class EcEniMdpModulesList : List<EcEniMdpModuleEntries>
    {
        public const string DefaultGroupName = "Modules";

        public EcEniMdpModulesList(List<EcInfoModule> modules, EcInfoSlotList slots)
        {
            // Without slots there are no classes, so no group gets an image.
            var classes = slots == null ? new List<EcInfoSlot.ModuleClass>() : slots.SelectMany(s => s.ModuleClasses).ToList();
            // Modules without a class share the "" group, shown as "Modules"; groups keep the
            // order of first appearance.
            foreach (var group in modules.GroupBy(m => m.ModuleClass ?? ""))
            {
                // The first class of that name in any slot; null if there is none, which the
                // entries then get as their class.
                var moduleClass = classes.FirstOrDefault(c => c.Name == group.Key);
                var entries = new EcEniMdpModuleEntries
                {
                    Name = group.Key.Length == 0 ? DefaultGroupName : group.Key,
                    ImageData = moduleClass == null ? null : moduleClass.ImageData
                };
                entries.AddRange(group.Select(m => new EcEniModuleEntry(m, moduleClass)));
                Add(entries);
            }
        }
    }
}
