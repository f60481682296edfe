/*
 * Models a CPU component, which a factory creator builds for data of class "component" and
 * category "componentCPU". It exposes the S7 code and hardware-configuration sub-items, the
 * on-board IOs, and several parameter classes read from the item definitions. AddElement creates a
 * child element through the element factory, inits it and inserts it into SubItems in slot order.
 * It then registers the element with the owning device's address manager, marks the CPU changed
 * and notifies subscribers with Added. RemoveElement reverses this: it removes a CP's addresses,
 * drops the element, flags it deleted and notifies with Deleted. Subscribe and UpdateObservers
 * share one observer list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents.CpuComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Observer;

namespace Pelnolia.VPSystem.VPObjects.VPComponents
{
    public class VPComponentCpu : VPBusComponent, IVPICmpDynamicCpu, IObservable<Tuple<object,
            EVPObjectAction, EventArgs>>
    {
        private sealed class VPCmpCpuCreator : VPComponentFactoryCreator
        {
            /// <summary>
            /// Returns null for null data or for any other class or category. Only a matching pair
            /// yields a VPComponentCpu.
            /// </summary>
            public override VPComponent Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data == null)
                    return null;

                if (data.ItemClass.Value == "component" && data.ItemCategory.Value == "componentCPU")
                    return new VPComponentCpu(owner, data, ownerProject);

                return null;
            }
        }

        public static bool RegisterCreator()
        {
            // Passes on whatever the factory's RegisterCreator returns.
            return VPComponentFactory.Instance.RegisterCreator(new VPCmpCpuCreator());
        }

        public IVPOb61Settings Ob61Settings { get; set; }
        /// <summary>
        /// Liefert den Code-Baustein (ansonsten null).
        /// </summary>
        public IElemS7Project S7CodeProject
        {
            get
            {
                // The first sub-item of that type, or null when there is none.
                return SubItems.OfType<IElemS7Project>().FirstOrDefault();
            }
        }

        public IVPIElemS7HardwareConfiguration S7HardwareConfigurationProject
        {
            get
            {
                return SubItems.OfType<IVPIElemS7HardwareConfiguration>().FirstOrDefault();
            }
        }

        /// <summary>
        /// Alias of S7HardwareConfigurationProject under the interface's member name.
        /// </summary>
        public IVPIElemS7HardwareConfiguration IvpiElemS7HardwareConfiguration
        {
            get { return S7HardwareConfigurationProject; }
        }

        /// <summary>
        /// Alias of S7CodeProject.
        /// </summary>
        public IElemS7Project IElemS7Project
        {
            get { return S7CodeProject; }
        }

        #region Properties

        /// <summary>
        /// On-Board IOs.
        /// </summary>
        public IEnumerable<IVPOnboardElement> OnBoardIos
        {
            // Re-evaluated on each access and ordered by ChildSlot, so callers see the IOs in slot
            // order.
            get { return Elements.OfType<IVPOnboardElement>().OrderBy(e => e.ChildSlot); }
        }

        public IEnumerable<IVPElementIo> OnBoardVbusIos
        {
            get { return OnBoardIos.Where(io => io.Category == "element300V"); }
        }

        public IEnumerable<IVPElementIo> OnBoardSpeedbusIos
        {
            get { return OnBoardIos.Where(io => io.Category == "element300S"); }
        }

        public IVPCpuTechnicalParameters TechnicalParameters { get; set; }

        public IVPCpuObParameters ObParameters { get; set; }

        /// <summary>
        /// Liefert die Config-Class
        /// </summary>
        public byte CpuConfigClass
        {
            get
            {
                // A missing or empty definition value gives 1. Otherwise byte.Parse is used, which
                // throws for non-numeric text or values above 255, so "3" gives 3.
                var cpuConfigClassVal = ItemData.Definitions.GetValue("cpuConfigClass", "value");
                return string.IsNullOrEmpty(cpuConfigClassVal) ? (byte)1 : byte.Parse(cpuConfigClassVal);
            }
        }

        public byte CpuParameterClass
        {
            get
            {
                // Same rule as CpuConfigClass, read from the "cpuParameters" definition.
                var cpuParamClassVal = ItemData.Definitions.GetValue("cpuParameters", "value");
                return string.IsNullOrEmpty(cpuParamClassVal) ? (byte)1 : Byte.Parse(cpuParamClassVal);
            }
        }

        public byte CpuTechnicalParameterClass
        {
            get
            {
                // Same default-1 rule, read from "cpuTechnicalParameters".
                var cpuTechParamClassVal = ItemData.Definitions.GetValue("cpuTechnicalParameters", "value");
                return string.IsNullOrEmpty(cpuTechParamClassVal) ? (byte)1 : Byte.Parse(cpuTechParamClassVal);
            }
        }

        public byte CpuObParamClass
        {
            get
            {
                // Same default-1 rule, read from "cpuObParameters".
                var cpuOnBoardParamClassVal = ItemData.Definitions.GetValue("cpuObParameters", "value");
                return string.IsNullOrEmpty(cpuOnBoardParamClassVal) ? (byte)1 : Byte.Parse(cpuOnBoardParamClassVal);
            }
        }

        public override string TreeCaption
        {
            get
            {
                // The name comes from the owner's "templ_name" definition. For example, name "A",
                // rack 0 and slot 2 give "A [Rack:0, Slot2]".
                return string.Format("{0} [Rack:{1}, Slot{2}]",
                    ItemOwner.ItemData.Definitions.GetValue("templ_name", "value"),
                    RackNumber,
                    SlotNumber);
            }
        }

        public override IEnumerable<object> TreeItems
        {
            get
            {
                // Only visible IOs whose UI reports an item tree are yielded, in ChildSlot order.
                foreach (var onBoardIo in OnBoardIos.Where(onBoardIo => onBoardIo.IsVisible))
                {
                    if (onBoardIo.ItemUI != null && onBoardIo.ItemUI.IsItemTree)
                        yield return onBoardIo.ItemUI.ItemTree;
                }
            }
        }
        #endregion

        #region Observer

        /// <summary>
        /// Shared by Subscribe, which adds to it, by the unsubscriber it hands out, and by
        /// UpdateObservers, which reads it.
        /// </summary>
        private readonly List<IObserver<Tuple<object, EVPObjectAction, EventArgs>>> _cpuComponentObservers =
            new List<IObserver<Tuple<object, EVPObjectAction, EventArgs>>>();
        #endregion

        #region Constructor
        protected VPComponentCpu(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
            // This is decided once, at construction, from the elements present at that moment.
            if (OnBoardIos.Any(onBoardIo => onBoardIo.IsVisible))
                ItemUI.ItemTree.HasTreeItems = true;

            Ob61Settings = new VPOb61Settings();
        }
        #endregion

        #region Methods
        public override void Init()
        {
            base.Init();

            ItemUI.ImageSource = ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/Basic/CpuComponent_16.png";
        }

        /// <summary>
        /// Erzeugt ein neues IO-Objekt für das Peripherieobjekt und fügt es hinzu.
        /// </summary>
        public IVPElement AddElement(IVPItemDataObject element)
        {
            // Default data objects, and CPUs whose owner is not an IVPDevice, get null and nothing
            // is added. A null result from the factory also yields null.
            if (!(element is VPItemDataObjectFactory.VPItemDataObjectFactoryCreator.VPDefaultDataObject) && ItemOwner is IVPDevice)
            {
                var newElement = VPElementFactory.Instance.CreateElement(this, element, ItemOwner.OwnerProject);
                if (newElement != null)
                {
                    // The element is initialised and flagged new before it goes into SubItems and
                    // the address images.
                    newElement.Init();
                    newElement.SetObjectAsNew(true);
                    InsertElementSorted(newElement);
                    ((IVPDevice)ItemOwner).AddressManager.AppendToImages(this, newElement, true);
                    this.SetObjectAsChanged();
                    UpdateObservers(newElement, EVPObjectAction.Added, EventArgs.Empty);

                    return newElement;
                }
            }

            return null;
        }

        private void InsertElementSorted(IVPElement element)
        {
            // CP example: with CPs at VBus child slots 1 and 3, a new CP at slot 2 is inserted at
            // the index of the slot-3 CP. A new CP at slot 5 is appended.
            if (element is IVPElementCp)
            {
                var vpElementCp = ((IVPElementCp)element);
                var vbusChildSlot = vpElementCp.OnBoardValues.VBusChildSlot;
                // Takes the first CP with a higher VBus child slot and inserts at its position in
                // SubItems, in front of it.
                var firstEntryWithHigherVBusSet = SubItems.OfType<IVPElementCp>().FirstOrDefault(e => e.OnBoardValues.VBusChildSlot > vbusChildSlot);
                // With no higher CP, the element is appended at the end.
                var insertIndex = firstEntryWithHigherVBusSet != null
                    ? SubItems.IndexOf((VPItem)firstEntryWithHigherVBusSet)
                    : SubItems.Count;

                SubItems.Insert(insertIndex, (VPElement)element);
            }
            else if (element is IVPElementIo)
            {
                var elementIo = ((IVPElementIo) element);
                var childSlot = elementIo.ChildSlot;
                // IO example: with IOs at child slots 1 and 4, a new IO at slot 3 lands right
                // after slot 1. A new IO at slot 0 lands in front of slot 1. An IO whose slot
                // equals an existing one goes before that one, because the comparison is strict.
                var nextLowerSlotEntry =
                    SubItems.OfType<IVPElementIo>().LastOrDefault(e => e.ChildSlot < childSlot);

                // The element goes right after the nearest lower IO; with none, in front of the
                // first IO, or at the end if there is no IO.
                var firstIo = SubItems.OfType<IVPElementIo>().FirstOrDefault();
                var insertIndex = nextLowerSlotEntry != null ? SubItems.IndexOf((VPItem)nextLowerSlotEntry) + 1
                    : firstIo != null ? SubItems.IndexOf((VPItem)firstIo) : SubItems.Count;
                SubItems.Insert(insertIndex, (VPElement)element);
            }
            else
            {
                // Elements that are neither CP nor IO are appended at the end.
                SubItems.Add((VPElement) element);
            }
        }

        /// <summary>
        /// Löscht das Peripherieobjekt falls möglich.
        /// </summary>
        public bool RemoveElement(IVPElement element)
        {
            // Returns false unless the element is non-null, the owner is a VPDevice, and the
            // element is among this CPU's sub-items.
            if (element != null && ItemOwner as VPDevice != null && SubItems.Contains((VPItem)element))
            {
                var elementCp = element as IVPElementCp;
                // Only CP elements have their addresses removed, and this happens before the
                // element leaves SubItems.
                if (elementCp != null)
                    (ItemOwner as IVPDevice)?.AddressManager.RemoveAddressesByType(elementCp, true, null);

                SubItems.Remove((VPItem)element);
                // After removal, the element's status is set to Deleted, the element is flagged
                // deleted, the CPU is flagged changed, and subscribers get a Deleted notification.
                element.ItemData.Status = EVPItemStatus.Deleted;
                element.SetObjectAsDeleted();
                this.SetObjectAsChanged();
                UpdateObservers(element, EVPObjectAction.Deleted, EventArgs.Empty);
                return true;
            }
            return false;
        }

        #endregion

        public override EVPBusComponentType BusComponentType
        {
            // Every CPU component reports this type, whatever its data.
            get { return EVPBusComponentType.VBusCpuComponent; }
        }

        #region IObservable

        public IDisposable Subscribe(IObserver<Tuple<object, EVPObjectAction, EventArgs>> observer)
        {
            // Subscribing the same observer twice does not add it twice, but each call returns a
            // new unsubscriber for the same list.
            if (!_cpuComponentObservers.Contains(observer))
                _cpuComponentObservers.Add(observer);

            return new VPSystemObserverUnsubscriber<Tuple<object, EVPObjectAction, EventArgs>>(_cpuComponentObservers, observer);
        }

        protected void UpdateObservers(object affectedItem, EVPObjectAction itemStatus, EventArgs eventArg)
        {
            // Observers are called synchronously in subscription order, each with its own tuple.
            _cpuComponentObservers.ForEach(item => item.OnNext(new Tuple<object, EVPObjectAction, EventArgs>(affectedItem, itemStatus, eventArg)));
        }

        #endregion
    }
}
