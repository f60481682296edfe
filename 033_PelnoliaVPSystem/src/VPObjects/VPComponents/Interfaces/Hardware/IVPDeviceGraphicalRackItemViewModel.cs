/*
 * Declares the view model for a device drawn as a graphical rack item. It exposes the device, its
 * rack-item view model, size, selection, visibility and drag-over flags, and LED byte rails.
 * Catalog selection changes are pushed in through OnCatalogSelectedItemChanged.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hardware
{
    public interface IVPDeviceGraphicalRackItemViewModel : IVPViewModel, INotifyPropertyChanged
    {
        IVPDevice Device { get; }

        IVPDeviceRackItemViewModel RackItem { get; }

        int Width { get; set; }

        int Height { get; set; }

        bool IsSelected { get; set; }

        bool IsVisible { get; set; }

        bool IsDragOver { get; set; }

        /// <summary>
        /// Being an ObservableCollection, it lets bound views follow rails being added or removed.
        /// </summary>
        ObservableCollection<IVPLedByteRailViewModel> LedByteRailCollection { get; }
        void OnCatalogSelectedItemChanged(IVPCatalogItem catalogItem);
    }
}
