/*
 * State of a docking item: name, title and image, each title and image given as text or numeric
 * id, active, open and selected flags, and a Closed event.
 */
namespace Pelnolia.VPSystem.VPTypes.Interfaces
{
    using System;

    public interface IVPDockingItemViewModelBase
    {
        string Name { get; set; }

        string Title { get; set; }

        int TitleId { get; set; }

        string ImagePath { get; set; }

        int ImageId { get; set; }

        bool IsActive { get; set; }

        bool IsOpen { get; set; }

        bool IsSelected { get; set; }

        string SerializationId { get; set; }

        event EventHandler Closed;

        void OnClosed();
    }
}
