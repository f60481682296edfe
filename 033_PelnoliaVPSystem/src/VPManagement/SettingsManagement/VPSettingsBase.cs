/*
 * Holds a list of setting nodes keyed by numeric id and is itself a node, so settings can nest.
 * Both Get overloads return the first node whose id matches, or null; Set overwrites that first
 * match in place or appends, and Sort orders by id at every nesting level.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Pelnolia.VPSystem.VPManagement.SettingsManagement
{
    public abstract class VPSettingsBase : VPSettingNodeBase
    {
        [XmlIgnore]
        public abstract List<VPSettingNodeBase> Settings { get; set; }

        public VPSettingNodeBase Get(uint settingId)
        {
            return Settings.FirstOrDefault(set => set.Id == settingId);
        }

        public TV Get<TV>(uint settingId) where TV : VPSettingNodeBase
        {
            return Settings.OfType<TV>().FirstOrDefault(set => set.Id == settingId);
        }

        public void Set(VPSettingNodeBase setting)
        {
            // Only the first node with a duplicate id is replaced; later duplicates stay
            // untouched.
            int foundIndex = Settings.FindIndex(set => set.Id == setting.Id);
            if (foundIndex != -1)
            {
                Settings[foundIndex] = setting;
            }
            else
            {
                Settings.Add(setting);
            }
        }

        public void Clear()
        {
            Settings.Clear();
        }

        public void Sort()
        {
            // OrderBy is stable, so nodes sharing an id keep their relative order, and a new list
            // replaces the old one.
            Settings = Settings.OrderBy(set => set.Id).ToList();

            foreach (VPSettingsBase subSetting in Settings.OfType<VPSettingsBase>())
            {
                SortSubSettings(subSetting);
            }
        }

        private void SortSubSettings(VPSettingsBase subSetting)
        {
            subSetting.Settings = subSetting.Settings.OrderBy(set => set.Id).ToList();

            foreach (VPSettingsBase subSubSetting in subSetting.Settings.OfType<VPSettingsBase>())
            {
                SortSubSettings(subSubSetting);
            }
        }
    }
}
