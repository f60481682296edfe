/*
 * Declares the read-only, bindable view of a single rack slot, with its caption, slot number as
 * text, order number, address strings and context-menu entries. It raises property changes,
 * publishes object actions to subscribers, and offers operations to insert or remove the slot's
 * component and to handle a double click.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hardware
{
    public interface IVPDeviceRackItemViewModel : IVPViewModel, INotifyPropertyChanged, IVPComponentPlaceholder, IObservable<EVPObjectAction>
    {
        string Caption { get; }
        string SlotNumberString { get; }
        string OrderNumber { get; }
        string InputAdress { get; }
        string OutputAdress { get; }
        string DiagnosticAddress { get; }
        string VirtuellDprOutputStartAddress { get; }
        string VirtuellDprInputStartAddress { get; }
        string AddressInfo { get; }
        string TpaNumber { get; }
        /// <summary>
        /// Entries are typed dynamic, so their members are resolved at run time.
        /// </summary>
        List<dynamic> ContextMenuItems { get; }

        void InsertComponent(IVPComponent component);
        void RemoveComponent();
        void RackItemDoubleClicked(RoutedEventArgs sender);
    }
}
