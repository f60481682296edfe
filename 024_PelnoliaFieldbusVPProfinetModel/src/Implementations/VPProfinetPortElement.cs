/*
 * Builds and describes a PROFINET port element in the element model. RegisterCreator hands a
 * nested creator to the element factory singleton, and that creator builds a port only from data
 * items whose class, base type and item type all match. Each port keeps its captions and offsets,
 * and it stores its diagnostic address in the on-board input address. CreateTemplateItem finds the
 * port template in the owner's data source and builds a data object from it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations
{
    public class VPProfinetPortElement : VPElementCp, IVPProfinetPortElement
    {
        public const string ElementItemType = "cpElementPnPort";

        public bool IsVirtualPort { get; set; }

        public string SlotCaption { get; set; }
        public string PortCaption { get; set; }

        /// <summary>
        /// Has no field of its own: it reads and writes OnBoardValues.VBusInputAdress, casting
        /// between uint and int, so both names always show the same stored value.
        /// </summary>
        public uint DiagnosticAddress
        {
            get
            {
                return (uint)OnBoardValues.VBusInputAdress;
            }
            set
            {
                OnBoardValues.VBusInputAdress = (int) value;
            }
        }

        public int ParameterOffset { get; set; }

        public List<int> ParameterExtensionOffsets { get; set; }

        /// <summary>
        /// With slot "X1" and port "P1" this gives "X1: P1"; with a null or empty slot it gives
        /// just "P1".
        /// </summary>
        public string TreeCaption
        {
            get
            {
                return string.IsNullOrEmpty(SlotCaption) ? PortCaption : SlotCaption + ": " + PortCaption;
            }
        }

        public string InterfaceTreeCaption { get; set; }

        /// <summary>
        /// The port has no child items, so callers get null rather than an empty sequence.
        /// </summary>
        public IEnumerable<object> TreeItems => null;

        public IEnumerable<VPObject> TreeBusinessItems => null;

        public static bool RegisterCreator()
        {
            return VPElementFactory.Instance.RegisterCreator(new VPProfinetPortElementCreator());
        }

        public VPProfinetPortElement(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
        }

        public override void OnPropertyChanged(string propertyName)
        {
            // Observers get BeginUpdate for an input start address change before the base class
            // handles the notification.
            if (propertyName == "InputStartAdress")
            {
                this.UpdateObservers(EVPObjectAction.BeginUpdate);
            }

            base.OnPropertyChanged(propertyName);
        }

        protected override void OnDispose()
        {
            // Removes any commands registered for this element before the base class disposes the
            // rest.
            VPBindingManager.Instance.ModelViewManager.CommandManager.UnregisterCommands(this);
            base.OnDispose();
        }
        public override void Init()
        {
            // Does nothing and does not call the base Init.
            return;
        }

        internal static IVPItemDataObject CreateTemplateItem(IVPItemDataObject ownerDataItem)
        {
            // Stays Guid.Empty unless the read callback finds an element, so the check below
            // treats Empty as no template found.
            Guid id = Guid.Empty;
            IVPDataManagement data = VPBindingManager.Instance.DataManagement;
            IVPDataAccessor accessor = data.GetAccessor(ownerDataItem.Accessor.DataSource.ConnectorBase);
            if (accessor == null)
            {
                return null;
            }

            // Sets the accessor to the container context so the read below runs in that context.
            accessor.Context = VPAccessorDataContext.EVPDataSourceBaseContext.Container;
            string innerItemType = VPProfinetPortElement.ElementItemType;

            ((IVPAccessorDataFactory)accessor).ReadData<IVPDataElement>(item => { id = item.Id; },
                new VPDataAccessorReadArguments(innerItemType, null, innerItemType, "portElement", null, "template"));

            // The data object is built only when a template id was found; otherwise the method
            // returns null.
            if (id != Guid.Empty)
            {
                VPItemDataObject templateItem = VPItemDataObjectFactory.Instance.CreateDataObject(data, accessor, id);
                if (templateItem != null)
                {
                    templateItem.Init(-1);
                    int count = templateItem.Configurations.Data.Count;
                    object objValue = templateItem.Data.GetValue("type");
                    return templateItem;
                }
            }
            return null;
        }
        
        private sealed class VPProfinetPortElementCreator : VPElementFactoryCreator
        {
            public override VPElement Create(IVPItemOwner ownerDevice, IVPItemDataObject data, IVPProject ownerProject)
            {
                // A null data item gives null.
                if (data == null)
                {
                    return null;
                }

                // All three identifiers must match, and any other item gives null.
                if (data.ItemClass.Value == "element" &&
                    data.ItemBaseType.Value == "cpElement" &&
                    data.ItemType.Value == VPProfinetPortElement.ElementItemType
                    )
                {
                    return new VPProfinetPortElement(ownerDevice, data, ownerProject);
                }

                return null;
            }
        }
        
    }
}
