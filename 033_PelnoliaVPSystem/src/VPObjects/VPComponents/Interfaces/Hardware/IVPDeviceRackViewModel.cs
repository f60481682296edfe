/*
 * Declares the view model of a whole device rack. It holds the rack item view models, one active
 * item and a set of selected items, and acts as drag source, drop target and command provider. It
 * both observes and publishes tuples of sender, object action and event arguments, so changes can
 * pass between rack items and outer listeners. CreateRackItems builds the item list, and
 * InsertComponents places data objects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.DragDropManagement;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hardware
{
    public interface IVPDeviceRackViewModel : IVPViewModel, INotifyPropertyChanged, IVPDragSource, IVPDropTarget,
        IVPCommandExecuteProvider, IObserver<Tuple<object, EVPObjectAction, EventArgs>>,
        IObservable<Tuple<object, EVPObjectAction, EventArgs>>
    {
        ObservableCollection<IVPDeviceRackItemViewModel> RackItems { get; }
        bool IsFieldbusSlaveWithInOutAndDiagnostics { get; }
        string Caption { get; }
        bool HasTpaSupport { get; }
        int RackNumber { get; }
        bool HasCommunicationInterfaces { get; }
        IVPDeviceRackItemViewModel ActiveRackItem { get; set; }
        void SelectNextFreeRackItem();
        /// <summary>
        /// The flag decides whether the active slot moves on after the insert.
        /// </summary>
        void InsertComponents(List<IVPItemDataObject> dataObjects, bool selectNextFreeRackItem);
        void CreateRackItems();
        IVPDevice Device { get; }
        /// <summary>
        /// The argument is a slot number, not an index into RackItems.
        /// </summary>
        IVPComponent GetComponent(int slotNumber);
        ObservableCollection<IVPDeviceRackItemViewModel> SelectedRackItems { get; set; }
        List<dynamic> ContextMenuItems { get; }
    }
}
