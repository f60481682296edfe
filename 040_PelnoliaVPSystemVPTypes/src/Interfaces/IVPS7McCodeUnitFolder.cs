/*
 * Contract of a folder in the project tree: flags for its library kind, tree caption and tooltip
 * text, rename and copy-paste operations, a subscription to object actions, messages to sub-items
 * and owner, and teardown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;

namespace Pelnolia.VPSystem.VPTypes.Interfaces
{
    public interface IVPS7McCodeUnitFolder
    {
        bool IsSystemLibFolder { get; }
        bool IsUserLibFolder { get; }
        IEnumerable<object> TreeItems { get; }
        bool CanRename { get; }
        bool HasS7ProjectAsOwner { get; }
        string TreeCaption { get; }
        string TooltipHeader { get; }
        string TooltipMessage { get; }
        string TooltipDescription { get; }
        string TooltipRemark { get; }
        BitmapSource TooltipPreviewImage { get; }
        string Name { get; set; }
        bool IsObjectChangeNotificationSuspended { get; }
        object DataContext { get; set; }
        string DiagnosticObjectTypeName { get; }
        string DiagnosticObjectName { get; }
        string DiagnosticObjectOwnerName { get; }
        bool IsProjectChildren { get; }

        /// <summary>
        /// Takes the block type together with the number, so the same number can be judged
        /// separately for each type.
        /// </summary>
        bool TestNumber(EVPBlockTypes type, ushort number);
        bool Rename(string oldName, string newName);
        void PasteItem();
        /// <summary>
        /// CanPasteItem and CanCopyItem are the query partners of PasteItem and CopyItem.
        /// </summary>
        bool CanPasteItem();
        void CopyItem();
        bool CanCopyItem();
        EVPElementContentType GetTypeOfElement();
        bool Exchange();
        /// <summary>
        /// As with IObservable, the returned IDisposable is the handle for ending this
        /// subscription.
        /// </summary>
        IDisposable Subscribe(IObserver<EVPObjectAction> observer);
        /// <summary>
        /// Pairs with Subscribe: it takes an EVPObjectAction value such as Add or Remove.
        /// </summary>
        void UpdateObservers(EVPObjectAction itemStatus);
        void Init();
        /// <summary>
        /// Messages to sub-items and to the owner are both identified by a uint id.
        /// </summary>
        void SendMessageToAllSubItems(uint messageId);
        void SendMessageToOwner(uint messageId);
        void Close();
        void RemoveCommandBindings();
        /// <summary>
        /// Dispose is declared directly rather than by extending IDisposable, so a using statement
        /// cannot take a variable of this interface type.
        /// </summary>
        void Dispose();
        void OnPropertyChanged(string propertyName);
        void OnObjectChanged(EVPStatusChangeType message);
        /// <summary>
        /// Overload that takes an explicit sender beside the message.
        /// </summary>
        void OnObjectChanged(object sender, EVPStatusChangeType message);
        bool OnCheckBool();
        void RemoveCommandBinding(IVPObject ivpobject);
    }
}
