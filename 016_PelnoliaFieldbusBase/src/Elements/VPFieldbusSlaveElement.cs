using System;
using System.Collections.Generic;
using Pelnolia.Fieldbus.Base.Contracts.Elements;
using Pelnolia.Fieldbus.Base.ConsistencyCheck;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Observer;

namespace Pelnolia.Fieldbus.Base.Elements
{
	/// <summary>
	/// Basisklasse für alle Feldbus Slave Module
	/// </summary>
	public abstract class VPFieldbusSlaveElement : VPElement, IVPFieldbusSlaveElement, IObservable<Tuple<object, EVPObjectAction>>
	{
		#region Fields

		/// <summary>
		/// List of observer subscribed to this element
		/// </summary>
		private readonly List<IObserver<Tuple<object, EVPObjectAction>>> _observers = new List<IObserver<Tuple<object, EVPObjectAction>>>();

		#endregion

		#region Constructor / Dispose

		/// <summary>
		/// Constructor - Create a base VPFieldbusSlaveElement
		/// </summary>
		/// <param name="owner">The owner of this instance of the class</param>
		/// <param name="data">The data object</param>
		/// <param name="ownerProject"></param>
		protected VPFieldbusSlaveElement(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject) : base(owner, data, ownerProject)
		{
			// OwnerDevice is taken from the owner's owner; when that is not an IVPDevice it stays
			// null, and the provider below gets a null engine context as well.
			OwnerDevice = ItemOwner.ItemOwner as IVPDevice;
			ConsistencyProvider = new VPFieldbusConsistencyProvider(this, ItemOwner.ItemOwner as IVPDevice);
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Subscribe this observer to this element
		/// </summary>
		/// <param name="observer">The observer itself</param>
		/// <returns>Unsubscriber for this observer</returns>
		public IDisposable Subscribe(IObserver<Tuple<object, EVPObjectAction>> observer)
		{
			// Subscribing the same observer twice adds it only once, so it is notified once per
			// update; the returned unsubscriber still works for the second caller.
			if (_observers.Contains(observer) == false)
				_observers.Add(observer);
			return new VPSystemObserverUnsubscriber<Tuple<object, EVPObjectAction>>(_observers, observer);
		}

		/// <summary>
		/// Update all observer of this class
		/// </summary>
		/// <param name="affectedItem">The affected item</param>
		/// <param name="itemStatus">The enumeration for the status which have to be checked</param>
		protected void UpdateObservers(object affectedItem, EVPObjectAction itemStatus)
		{
			//if item is pasted item need an observer update
			if (itemStatus == EVPObjectAction.PastAndKeepPackageAddress || itemStatus == EVPObjectAction.PastAndChangePackage
			    || itemStatus == EVPObjectAction.PastAndRemovePackage)
				ConsistencyProvider?.ConsistencyEngine.QueueConsistencyCheck(this);

			// Observers are called in subscription order on the caller's thread, after any
			// consistency check has been queued; a copy of the list is iterated, so an observer
			// may unsubscribe during OnNext.
			new List<IObserver<Tuple<object, EVPObjectAction>>>(_observers).ForEach(item =>
				item.OnNext(new Tuple<object, EVPObjectAction>(affectedItem, itemStatus)));
		}

		#endregion

		#region Properties

		/// <inheritdoc/>
		public virtual IVPDevice OwnerDevice { get; }

		/// <inheritdoc/>
		public virtual string Address { get; set; }

		/// <inheritdoc/>
		public virtual IVPFieldbusConfiguration FieldbusConfiguration { get; set; }

		/// <inheritdoc/>
		public virtual Boolean HasEmptyBetweenSlot() => false;

		/// <inheritdoc/>
		public abstract bool HasModules { get; }

		/// <inheritdoc/>
		public abstract int SlaveId { get; }

		#endregion

		#region IVPConsistencyMember

		/// <inheritdoc/>
		public override void SendMessageToAllSubItems(uint messageId)
		{
			// Only message ids 3 and 6 queue a consistency check; every other id is ignored and
			// nothing is forwarded to sub items.
			if (messageId == 3u || messageId == 6u)
			{
				// The check is queued, not run, so results appear when the engine processes its
				// queue.
				ConsistencyProvider?.ConsistencyEngine.QueueConsistencyCheck(this);
			}
		}

		/// <inheritdoc/>
		public string MemberName => VPGlobalLanguageManager.Instance.GetText(64500050, "@Konsistenzprüfung - Feldbus");

		/// <inheritdoc/>
		public IVPConsistencyProvider ConsistencyProvider { get; }

		/// <inheritdoc/>
		public bool HasError { get; set; }
		/// <inheritdoc/>
		public bool HasWarning { get; set; }

		/// <inheritdoc/>
		public bool IsFriendlyCall { get; set; }

		#endregion IVPConsistencyMember
	}
}
