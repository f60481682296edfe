/*
 * Base class for project elements. Each element gets a tree UI descriptor when it is constructed,
 * keeps its own list of observers for object actions, and can be cloned through the element
 * factory. Subclasses call UpdateObservers when their data changes. Subscribe adds an observer at
 * most once and returns an unsubscriber built over the same list. OnDispose releases the UI
 * descriptor before the base item is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Observer;


namespace Pelnolia.VPSystem.VPObjects.VPElements
{
    public abstract class VPElement : VPItem, IVPElement, IVPItemUIOwner, IObservable<EVPObjectAction>
    {
        public IVPItemUI ItemUI { get; set; }
        private readonly List<IObserver<EVPObjectAction>> _observers = new List<IObserver<EVPObjectAction>>();


        /// <summary>
        /// The UI descriptor is created here, so it already exists when a subclass constructor body
        /// runs; it is marked as a tree item whose tree entry starts hidden.
        /// </summary>
        protected VPElement(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
            // create ui data descriptor
            ItemUI = new VPItemUI(this) { IsItemTree = true, ItemTree = { IsVisible = false } };
        }

        protected override void OnDispose()
        {
            if (ItemUI != null)
                ItemUI.OnDispose();
            base.OnDispose();
        }

        public IDisposable Subscribe(IObserver<EVPObjectAction> observer)
        {
            // A repeated subscription adds nothing, so an observer gets each notification once,
            // but every call still returns a new unsubscriber over the same list and observer.
            if (!_observers.Contains(observer))
                _observers.Add(observer);

            return new VPSystemObserverUnsubscriber<EVPObjectAction>(_observers, observer);
        }

        public void UpdateObservers(EVPObjectAction itemStatus)
        {
            // Iterates over a snapshot copy, so the observer list may change during OnNext, for
            // example an observer unsubscribing, without breaking the loop.
            _observers.ToList().ForEach(item => item.OnNext(itemStatus));
        }

        public virtual void Init()
        {
        }

        /// <summary>
        /// Copy element
        /// </summary>
        public virtual VPElement Clone()
        {
            // create new data object
            var dataObject = ItemData.Clone();
            // The tag is assigned from the source data after cloning, so the clone carries the
            // same tag as the original.
            dataObject.Tag = ItemData.Tag;
            // The factory picks the concrete element type from the cloned data, not from this
            // object's runtime type; the owner is passed through an as-cast, so a non-IVPItemOwner
            // owner arrives as null.
            var element = VPElementFactory.Instance.CreateElement(ItemOwner as IVPItemOwner, dataObject, OwnerProject);
            // create and set element
            return element;
        }

        #region protected methods
        protected virtual bool CheckItemDataClassificationContent(string baseType, string type, string category,
            string group)
        {
            // All four classification values must match exactly with case-sensitive string
            // equality; a null ItemData yields false rather than throwing.
            return ItemData != null && ItemData.ItemBaseType.Value.Equals(baseType) && ItemData.ItemType.Value.Equals(type) &&
                ItemData.ItemCategory.Value.Equals(category) && ItemData.ItemGroup.Value.Equals(group);
        }

        #endregion

    }
}
