/*
 * Builds and refreshes a tree node for a slave with modular device profile slots, holding one
 * child view model per slot up to the last used slot. UpdateChildren reuses existing slot view
 * models, keyed by slot number, and creates new ones only for unseen numbers, so slot nodes
 * persist across refreshes.
 */
using System.Collections.Generic;
using EcCore;


namespace EcViewModel.TreeVM
{
    /// <summary>
    /// Slave with modular device profile slots.
    /// </summary>
    public class MdpSlaveViewModel : SlaveViewModel
    {
        /// <summary>
        /// Modular device profile data of the current slave.
        /// </summary>
        public EcSlaveCfgMdp MdpData { get; protected set; }

        /// <summary>
        /// Factory that calls Init only after the constructor has finished.
        /// </summary>
        public static MdpSlaveViewModel Create(SlaveTreeNode node, TreeViewItemViewModel parent)
        {
            var m = new MdpSlaveViewModel(node, parent);
            m.Init();
            return m;
        }

        protected MdpSlaveViewModel(SlaveTreeNode node, TreeViewItemViewModel parent)
            : base(node, parent)
        {
        }

        protected override void OnDispose()
        {
            foreach (MdpSlotViewModel slot in Children)
            {
                slot.Dispose();
            }
            Children.Clear();
            MdpData = null;

            base.OnDispose();
        }

        public override void UpdateChildren(Dictionary<EcSlave, SlaveViewModel> mapping)
        {
            // The mapping is taken before Children is cleared, so existing slot view models can be
            // reused below.
            Dictionary<uint, MdpSlotViewModel> map = GetViewModelMapping();

            Children.Clear();
            MdpData = Slave.MdpData;
            if (MdpData == null) { return; }
            // A result of -1 leaves the node without children; for example, 2 shows the slots at
            // indices 0, 1 and 2, including any unused slots before index 2.
            int lastSlotIdx = MdpData.GetLastUsedSlotIdx();
            if (lastSlotIdx == -1) { return; }

            for (int idx = 0; idx <= lastSlotIdx; idx++)
            {
                EcSlaveCfgMdp.Slot slot = MdpData.Slots[idx];
                // Reuse is keyed by slot number, not by index.
                MdpSlotViewModel sVM = map.ContainsKey(slot.Nr) ? map[slot.Nr] : MdpSlotViewModel.Create(this, slot);
                // Slots for which Create returns null are skipped.
                if (sVM != null)
                {
                    sVM.Update(slot);
                    Children.Add(sVM);
                }
            }
        }

        public Dictionary<uint, MdpSlotViewModel> GetViewModelMapping()
        {
            var map = new Dictionary<uint, MdpSlotViewModel>();

            foreach (var v in Children)
            {
                var sVM = v as MdpSlotViewModel;
                // If two children share a slot number, only the first is kept.
                if ( (sVM != null) && (!map.ContainsKey(sVM.SlotVm.Nr)) )
                {
                    map.Add(sVM.SlotVm.Nr, sVM);
                }
            }
            return map;
        }

        public MdpSlotViewModel FindViewModel(EcSlaveCfgMdp.Slot slot)
        {
            Dictionary<uint, MdpSlotViewModel> map = GetViewModelMapping();

            // Returns null when no child has the slot's number.
            return map.ContainsKey(slot.Nr) ? map[slot.Nr] : null;
        }

    }
}
