using System;
using System.ComponentModel;
using System.Linq;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements.HwConfig;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPModuls
{
    /// <summary>
    /// Repräsentiert alle notwendigen Eigenschaften eines Steuerung / Kommunikation CPU Geräts.
    /// </summary>
    public abstract class VPCpuDevice : VPCpu300Device, IVPCpuDevice, IVPDevice, IVPItem, IVPGlobalEventCacheOwner, IVPItemUIOwner, IVPDeviceBasicInfo, IVPTreeItemExtension, IVPExchangeable, IDataErrorInfo, IObservable<Tuple<object, EVPObjectAction, EventArgs>>, IVPConsistencyEngineContext, IVPCommunicationManagerOwner
    {
        private bool _canBeIdevice;

        /// <summary>
        /// Initialisiert eine neue Instanz des Typs VPCpuDevice.
        /// </summary>
        protected VPCpuDevice(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
            // These come from the device definition. Missing definitions read as 0.
            CountOfPlcAdapterModuls = ItemData.Definitions.GetValue<int>("countOfAdapterModuls", "value");
            // The local count is kept as a default as well, so it can be reset later.
            CountOfLocalModuls = DefaultCountOfLocalModuls = ItemData.Definitions.GetValue<int>("countOfLocalModuls", "value");
            HardwareStructur.MaxCountOfComponentStructurs = ItemData.Definitions.GetValue<int>("maxCountOfComponentStructures", "value");
            // Icon file names from the definition are resolved inside the Pelnolia.Icons resource
            // assembly.
            ItemUI.ImageSource = "/Pelnolia.Icons;component/" + ItemData.Definitions.GetValue("icon", "value");
            ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/" + ItemData.Definitions.GetValue("picture", "value");
            // Computed once at construction. The CPU can be an I-Device only if one of its
            // Ethernet elements supports the bus slave mode; the setter can override this.
            _canBeIdevice = ((IVPItem)HardwareConfiguration).SubItems.OfType<IVPSwitchCpModeElement>().Any(e => e.FieldbusType == EVPFieldbusType.Ethernet && e.SupportedCpModes.Contains(EVPCpMode.BusSlave));
        }

        /// <summary>
        /// Bietet einen Vergleichsausdruck für Slots, welche leer sind.
        /// </summary>
        protected override Func<IVPComponentPlaceholder, bool> SlotFilterPredicate
        {
            // Only empty placeholders count as free slots.
            get { return placeHolder => placeHolder.IsEmpty; }
        }

        /// <summary>
        /// Gibt an ob die CPU als I-Device dienen kann.
        /// </summary>
        public override bool CanBeIdevice
        {
            get { return _canBeIdevice; }
            set { _canBeIdevice = value; }
        }

        /// <summary>
        /// True only when the first Ethernet element is actually switched to bus slave mode.
        /// Support alone, as in CanBeIdevice, is not enough.
        /// </summary>
        public override bool IsIdevice
        {
            get
            {
                var first =
                    HardwareConfiguration.ConfigurationElements.OfType<IVPSwitchCpModeElement>()
                        .FirstOrDefault(i => i.FieldbusType == EVPFieldbusType.Ethernet);
                return first != null && first.ActualMode == EVPCpMode.BusSlave;
            }
        }
        
        /// <summary>
        /// Überprüfung ob ein Objekt an der Stelle der Hardware-Baumstruktur einfügbar ist.
        /// </summary>
        /// <remarks>
        /// Die Steckplätze 500 bis 599 sind ausschließlich Modulen vom Typ componentEM vorbehalten.
        /// </remarks>
        public override bool TestAddItem(IVPItemDataObject data, int modulNumber, int rackNumber = 0)
        {
            // The base rules are checked first; a rejection there is final.
            var result = base.TestAddItem(data, modulNumber,rackNumber);
            if(!result)
                return false;
            // Slots 500 to 599 take componentEM only, and componentEM fits only there, both ways
            // round.
            if (data.ItemBaseType.Value != "componentEM" && modulNumber >= 500 && modulNumber < 600)
                result = false;
            if (data.ItemBaseType.Value == "componentEM")
            {
                if (modulNumber < 500 || modulNumber >= 600)
                    result = false;
            }
            return result;
        }

        /// <summary>
        /// Keine Veränderung des CPU eigenen Slot 3
        /// </summary>
        public override void MoveVirtuellComponents(int modulNumber = 3, int rackNumber = 0)
        {
            
        }
    }
}
