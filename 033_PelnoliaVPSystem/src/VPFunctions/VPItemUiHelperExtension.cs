/*
 * Tracks the UI state shown for each item in an owner/sub-item tree: busy markers (new, changed,
 * removed, active), compare results, save failures, and error, warning and consistency flags with
 * their detail records. A change to one item is pushed up the owner chain. Edit markers reach
 * device, component and item owners as a "sub changed" icon. Errors and warnings are copied as
 * generic localized entries onto the nearest summarizing owner, which then continues the climb.
 * Resets clear the item's own records and only the generic records on its owners, then re-raise
 * status from the first descendant still flagged. The Async variants queue the same work through
 * the dispatcher's BackgroundAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPFunctions
{
	public static class VPItemUiHelperExtension
	{
		/// <summary>
		/// Turns on the info panel and raises IsBusy; callers that want the item idle, such as
		/// ResetObjectStatus, clear IsBusy again right after. Does nothing when ItemUI is null.
		/// </summary>
		private static void InitItemInfo(IVPItemUIOwner obj)
		{
			if (obj.ItemUI != null)
			{
				obj.ItemUI.IsItemInfo = true;
				obj.ItemUI.ItemInfo.IsBusy = true;
			}
		}

		/// <summary>
		/// Returns the owner only when it is an IVPItemUIOwner, is not the item itself, and lists
		/// the item in its SubItems. Every upward walk in this class ends on null here, so a
		/// self-owned item or one detached from its owner's list stops propagation instead of
		/// looping.
		/// </summary>
		private static IVPItem GetItemOwner(IVPItemUIOwner obj)
		{
			var item = obj as IVPItem;
			if (item?.ItemOwner is IVPItemUIOwner == false)
				return null;

			if (Equals(item, item.ItemOwner))
				return null;

			if (item.ItemOwner.SubItems.Contains((VPItem) item))
				return item.ItemOwner;

			return null;
		}

		/// <summary>
		/// Climbs the whole owner chain. Owners whose class is device, component or item get
		/// OnChangeComponent (components only) and the sub-changed icon. Other owners are passed
		/// through unchanged, and the walk continues above them.
		/// </summary>
		private static void SetOwnerSubChangedStatus(IVPItemUIOwner obj)
		{
			var item = GetItemOwner(obj);
			if (item == null)
				return;

			if (item.ItemData.ItemClass?.Value == "device" || item.ItemData.ItemClass?.Value == "component" || item.ItemData.ItemClass?.Value == "item")
			{
				(item as VPComponent)?.OnChangeComponent();

				SetObjectAsSubChanged(item as IVPItemUIOwner);
			}

			SetOwnerSubChangedStatus(item as IVPItemUIOwner);
		}

		/// <summary>
		/// Checks the owner of obj. If that owner is the SymbolTable element collection, it
		/// reflectively calls that owner's ResetChildActiveStatus with obj. Otherwise it restarts
		/// from the owner's owner, so the next check is two levels further up.
		/// </summary>
		private static void SetOwnerChildsInActive(IVPItemUIOwner obj)
		{
			var item = GetItemOwner(obj);
			if (item == null)
				return;

			if (item.ItemData.ItemClass.Value == "element" && item.ItemData.ItemType.Value == "SymbolTable" && item.ItemData.ItemCategory.Value == "elementCollection")
				VPExtensionHelper.InvokeMethod(item, "ResetChildActiveStatus", new[] { typeof (IVPItem) }, obj);
			else
				SetOwnerChildsInActive(item.ItemOwner as IVPItemUIOwner);
		}

		/// <summary>
		/// Only New, Changed and Removed count as busy. The sub-changed marker alone leaves
		/// BusyStatus at None and so is not busy. Returns false while the info panel is off.
		/// </summary>
		public static bool IsObjectBusy(this IVPItemUIOwner obj)
		{
			if (!obj.ItemUI.IsItemInfo)
				return false;

			var itemStatus = obj.ItemUI.ItemInfo.BusyStatus;
			switch (itemStatus)
			{
				case EVPItemStatus.New:
				case EVPItemStatus.Changed:
				case EVPItemStatus.Removed:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// The green or red icon follows equalCompareResult. Description and message are stored
		/// beside it. Does nothing while the info panel is off.
		/// </summary>
		public static void SetObjectCompareStatus(this IVPItemUIOwner obj, bool equalCompareResult, string description, string message)
		{
			if (!obj.ItemUI.IsItemInfo)
				return;

			obj.ItemUI.ItemInfo.CompareImageSource = equalCompareResult ? "/Pelnolia.Icons;component/Basic/Status_Green_16.png" : "/Pelnolia.Icons;component/Basic/Status_Red_16.png";
			obj.ItemUI.ItemInfo.IsCompared = true;

			obj.ItemUI.ItemInfo.CompareInfo.IsEqual = equalCompareResult;
			obj.ItemUI.ItemInfo.CompareInfo.Description = description;
			obj.ItemUI.ItemInfo.CompareInfo.Message = message;
		}

		public static void ResetObjectCompareStatus(this IVPItemUIOwner obj)
		{
			if (!obj.ItemUI.IsItemInfo)
				return;

			obj.ItemUI.ItemInfo.IsCompared = false;
		}

		/// <summary>
		/// Enables the info panel directly rather than through InitItemInfo, so IsBusy is not
		/// touched. With a null msg, the error flag and icon are set but the previous ErrorInfo
		/// details stay in place.
		/// </summary>
		public static void SetObjectSaveFailed(this IVPItemUIOwner obj, IVPException msg)
		{
			if (obj.ItemUI == null)
				return;

			obj.ItemUI.IsItemInfo = true;

			obj.ItemUI.ItemInfo.IsError = true;
			obj.ItemUI.ItemInfo.ErrorImageSource = "/Pelnolia.Icons;component/Environment/ConfigError_16.png";
			if (msg == null)
				return;
			
			obj.ItemUI.ItemInfo.ErrorInfo.Source = msg.Source;
			obj.ItemUI.ItemInfo.ErrorInfo.Number = msg.ErrorCode;
			obj.ItemUI.ItemInfo.ErrorInfo.Description = msg.ToNormalizedString(true);
		}

		/// <summary>
		/// Depth-first: each node is reset before its children. A node whose class equals
		/// untilClassType is still reset, but its children are not. A null or empty untilClassType
		/// resets the whole subtree.
		/// </summary>
		public static void ResetObjectChildStatus(this IVPItemUIOwner obj, string untilClassType)
		{
			if (obj == null)
				return;

			ResetObjectStatus(obj);

			var item = obj as IVPItem;
			if (item == null || item.ItemData == null)
				return;

			if (!string.IsNullOrEmpty(untilClassType) && item.ItemData.ItemClass.Value == untilClassType)
				return;

			foreach (var subItem in item.SubItems.OfType<IVPItemUIOwner>())
				ResetObjectChildStatus(subItem, untilClassType);
		}

		public static void ResetObjectStatus(this IVPItemUIOwner obj)
		{
			if (obj == null)
				return;

			// InitItemInfo raises IsBusy and the next line lowers it again. The net effect is an
			// enabled but idle info panel.
			InitItemInfo(obj);
			
			obj.ItemUI.ItemInfo.IsBusy = false;
			obj.ItemUI.ItemInfo.BusyImageSource = string.Empty;
			obj.ItemUI.ItemInfo.BusyStatus = EVPItemStatus.None;
		}

		public static void SetObjectAsNew(this IVPItemUIOwner obj, bool setOwners = true)
		{
			if (obj == null)
				return;

			InitItemInfo(obj);

			obj.ItemUI.ItemInfo.BusyImageSource = "/Pelnolia.Icons;component/Environment/Added_16.png";
			obj.ItemUI.ItemInfo.BusyStatus = EVPItemStatus.New;

			// A new item is also selected in the tree, when it has a tree node.
			if (obj.ItemUI.IsItemTree)
				obj.ItemUI.ItemTree.IsSelected = true;

			// Passing false marks only this item, for example when many items are added and their
			// owners are marked separately.
			if (setOwners)
				SetOwnerSubChangedStatus(obj.ItemUI.ItemUIOwner);
		}
		
		public static void SetObjectAsChanged(this IVPItemUIOwner obj)
		{
			if (obj?.ItemUI == null)
				return;

			InitItemInfo(obj);

			// An item still marked New stays New, so later edits never downgrade it to Changed,
			// and owners are not notified again.
			if (obj.ItemUI.ItemInfo.BusyStatus == EVPItemStatus.New)
				return;

			obj.ItemUI.ItemInfo.BusyStatus = EVPItemStatus.Changed;
			obj.ItemUI.ItemInfo.BusyImageSource = "/Pelnolia.Icons;component/Environment/Changed_16.png";

			SetOwnerSubChangedStatus(obj.ItemUI.ItemUIOwner);
		}

		public static void SetObjectAsDeleted(this IVPItemUIOwner obj)
		{
			if (obj?.ItemUI == null)
				return;

			InitItemInfo(obj);

			obj.ItemUI.ItemInfo.BusyStatus = EVPItemStatus.Removed;
			obj.ItemUI.ItemInfo.BusyImageSource = "/Pelnolia.Icons;component/Environment/Removed_16.png";

			// Deleted items are hidden in the tree and their four error and warning kinds are
			// cleared, which in turn clears the generic copies on owners.
			if (obj.ItemUI.IsItemTree)
			{
				obj.ItemUI.ItemTree.IsVisible = false;
				// Reset all Errors and Warnings if an item is deleted
				obj.ResetAllErrorsAndWarnings();
			}

			SetOwnerSubChangedStatus(obj.ItemUI.ItemUIOwner);
		}

		public static void SetObjectActive(this IVPItemUIOwner obj)
		{
			if (obj?.ItemUI == null)
				return;

			InitItemInfo(obj);

			// Runs before this item's own marker is set, so whatever ResetChildActiveStatus does
			// to the collection's children happens before the active icon is applied here.
			SetOwnerChildsInActive(obj);

			obj.ItemUI.ItemInfo.BusyImageSource = "/Pelnolia.Icons;component/Environment/Active_16.png";
			// Active uses the Changed status with its own icon, so IsObjectBusy reports an active
			// item as busy.
			obj.ItemUI.ItemInfo.BusyStatus = EVPItemStatus.Changed;
		}

		/// <summary>
		/// Only the icon changes, and only while BusyStatus is None, so an owner's own New, Changed
		/// or Removed icon is never replaced by the sub-changed one.
		/// </summary>
		internal static void SetObjectAsSubChanged(this IVPItemUIOwner obj)
		{
			if (obj?.ItemUI == null)
				return;

			InitItemInfo(obj);

			if (obj.ItemUI.ItemInfo.BusyStatus != EVPItemStatus.None)
				return;

			obj.ItemUI.ItemInfo.BusyImageSource = "/Pelnolia.Icons;component/Environment/Changed_16.png";
		}

		#region Error and Warning

		public static void SetObjectConsistencyErrorAsync(this IVPItemUIOwner itemUIOwner, IVPItemInfoStatusInfo itemInfoStatusInfo)
		{
			try
			{
				// Only the two consistency error states are accepted; any other state is ignored.
				// The work is queued, so only exceptions raised while checking and queuing reach
				// this catch.
				if (itemInfoStatusInfo.ItemInfoState.Equals(EVPItemInfoState.ConsistencyError) || itemInfoStatusInfo.ItemInfoState.Equals(EVPItemInfoState.HardwareConsistencyError))
					VPApplicationDispatcherContainer.BackgroundAction<IVPItemUIOwner, IVPItemInfoStatusInfo>(SetObjectStatusInternal, itemUIOwner, itemInfoStatusInfo);
			}
			catch (Exception error)
			{
				VPLoggingFunctions.Error(itemUIOwner, error);
			}
		}

		public static void SetObjectConsistencyWarningAsync(this IVPItemUIOwner itemUIOwner, IVPItemInfoStatusInfo itemInfoStatusInfo)
		{
			try
			{
				if (itemInfoStatusInfo.ItemInfoState.Equals(EVPItemInfoState.ConsistencyWarning) || itemInfoStatusInfo.ItemInfoState.Equals(EVPItemInfoState.HardwareConsistencyWarning))
					VPApplicationDispatcherContainer.BackgroundAction<IVPItemUIOwner, IVPItemInfoStatusInfo>(SetObjectStatusInternal, itemUIOwner, itemInfoStatusInfo);
			}
			catch (Exception error)
			{
				VPLoggingFunctions.Error(itemUIOwner, error);
			}
		}

		/// <summary>
		/// Runs at once on the calling thread, unlike the consistency variants, and only for the
		/// plain Error state.
		/// </summary>
		public static void SetObjectError(this IVPItemUIOwner itemUIOwner, IVPItemInfoStatusInfo itemInfoStatusInfo)
		{
			try
			{
				if (itemInfoStatusInfo.ItemInfoState.Equals(EVPItemInfoState.Error))
					SetObjectStatusInternal(itemUIOwner, itemInfoStatusInfo);
			}
			catch (Exception error)
			{
				VPLoggingFunctions.Error(itemUIOwner, error);
			}
		}

		public static void SetObjectWarning(this IVPItemUIOwner itemUIOwner, IVPItemInfoStatusInfo itemInfoStatusInfo)
		{
			try
			{
				if (itemInfoStatusInfo.ItemInfoState.Equals(EVPItemInfoState.Warning))
					SetObjectStatusInternal(itemUIOwner, itemInfoStatusInfo);
			}
			catch (Exception error)
			{
				VPLoggingFunctions.Error(itemUIOwner, error);
			}
		}

		/// <summary>
		/// Re-propagates compile errors and warnings from every flagged descendant in a snapshot of
		/// the subtree. Consistency flags are not refreshed here.
		/// </summary>
		public static void RefreshErrorWarningStatus(this IVPItemUIOwner itemUIOwner)
		{
			try
			{
				foreach (var subItem in GetAllSubItemsWhichAreItemUiOwner(itemUIOwner).ToList().Where(x => x.ItemUI.IsItemInfo && (x.ItemUI.ItemInfo.IsError || x.ItemUI.ItemInfo.IsWarning)))
					SetErrorWarningStatusOfOwner(subItem);
			}
			catch (Exception error)
			{
				VPLoggingFunctions.Error(itemUIOwner, error);
			}
		}

		/// <summary>
		/// An item without an info panel, or a null status, keeps no record itself but still
		/// forwards to its owner. A status set here always ends with SetOwnerStatus, which may call
		/// back into this method for an owner, climbing one summarizing level per round.
		/// </summary>
		private static void SetObjectStatusInternal(this IVPItemUIOwner itemUIOwner, IVPItemInfoStatusInfo itemInfoStatusInfo)
		{
			if (!itemUIOwner.ItemUI.IsItemInfo || itemInfoStatusInfo == null)
			{
				SetOwnerStatus(itemUIOwner.ItemUI.ItemUIOwner, itemInfoStatusInfo);
				return;
			}

			if (itemUIOwner.ItemUI.ItemInfo != null)
			{
			// The hardware consistency states share the plain consistency flags and records. Only
			// the owner walk in SetOwnerStatus treats them differently.
			switch (itemInfoStatusInfo.ItemInfoState)
			{
				case EVPItemInfoState.ConsistencyError:
				case EVPItemInfoState.HardwareConsistencyError:
					{
						itemUIOwner.ItemUI.ItemInfo.IsConsistencyError = true;
						SetItemUiInfo(itemUIOwner.ItemUI.ItemInfo.ConsistencyErrorInfo, itemInfoStatusInfo);
						itemUIOwner.ItemUI.ItemInfo.ConsistencyErrorImageSource = itemInfoStatusInfo.StatusImageSource;
					}
					break;

				case EVPItemInfoState.ConsistencyWarning:
				case EVPItemInfoState.HardwareConsistencyWarning:
					{
						itemUIOwner.ItemUI.ItemInfo.IsConsistencyWarning = true;
						SetItemUiInfo(itemUIOwner.ItemUI.ItemInfo.ConsistencyWarningInfo, itemInfoStatusInfo);
						itemUIOwner.ItemUI.ItemInfo.ConsistencyWarningImageSource = itemInfoStatusInfo.StatusImageSource;
					}
					break;

				case EVPItemInfoState.Error:
					{
						itemUIOwner.ItemUI.ItemInfo.IsError = true;
						SetItemUiInfo(itemUIOwner.ItemUI.ItemInfo.ErrorInfo, itemInfoStatusInfo);
						itemUIOwner.ItemUI.ItemInfo.ErrorImageSource = itemInfoStatusInfo.StatusImageSource;
					}
					break;

				case EVPItemInfoState.Warning:
					{
						itemUIOwner.ItemUI.ItemInfo.IsWarning = true;
						SetItemUiInfo(itemUIOwner.ItemUI.ItemInfo.WarningInfo, itemInfoStatusInfo);
						itemUIOwner.ItemUI.ItemInfo.WarningImageSource = itemInfoStatusInfo.StatusImageSource;
					}
					break;
			}
			}

			SetOwnerStatus(itemUIOwner.ItemUI.ItemUIOwner, itemInfoStatusInfo);
		}

		/// <summary>
		/// Finds the nearest summarizing owner and gives it a generic status of the same kind, with
		/// localized text looked up by id. Owners that do not summarize are skipped by restarting
		/// from obj.ItemOwner.
		/// </summary>
		private static void SetOwnerStatus(IVPItemUIOwner obj, IVPItemInfoStatusInfo itemInfoStatusInfo)
		{
			var item = GetItemOwner(obj);
			if (item == null)
				return;

			// Summarizing owners are matched by class, category, type or base type. For a hardware
			// consistency state, a component owner also qualifies.
			if (item.ItemData.ItemClass?.Value == "device" ||
				item.ItemData.ItemClass?.Value == "item" ||
				item.ItemData.ItemCategory?.Value == "elementCollection" ||
				item.ItemData.ItemCategory?.Value == "configurationProject" ||
				item.ItemData.ItemCategory?.Value == "codeUnit" ||
				item.ItemData.ItemType?.Value == "configurationProject" ||
				item.ItemData.ItemBaseType?.Value == "opcUa" || IsHardwareConsistencyStatus(itemInfoStatusInfo, item))
			{
				var itemUiOwner = item as IVPItemUIOwner;
				if (itemUiOwner != null)
				{
					// A refused warning stops the climb here. Owners above were already marked by
					// the error that blocks it.
					if (!IsItAllowedToSetTheStatus(itemUiOwner, itemInfoStatusInfo.ItemInfoState))
						return;

				switch (itemInfoStatusInfo.ItemInfoState)
				{
					case EVPItemInfoState.ConsistencyError:
					case EVPItemInfoState.HardwareConsistencyError:
						{
							// The generic copy is flagged IsGenericInfo, so a later reset reaching
							// this owner during recursion can clear it while the owner's own
							// records survive.
							SetObjectStatusInternal(itemUiOwner, new VPItemInfoStatusInfoConsistencyError(null, VPGlobalLanguageManager.Instance.GetText(5000114)) { IsGenericInfo = true });
							return;
						}

					case EVPItemInfoState.ConsistencyWarning:
					case EVPItemInfoState.HardwareConsistencyWarning:
						{
							SetObjectStatusInternal(itemUiOwner, new VPItemInfoStatusInfoConsistencyWarning(null, VPGlobalLanguageManager.Instance.GetText(5000115)) { IsGenericInfo = true });
							return;
						}

					case EVPItemInfoState.Error:
						{
							SetObjectStatusInternal(itemUiOwner, new VPItemInfoStatusInfoError(VPGlobalLanguageManager.Instance.GetText(5000116)) { IsGenericInfo = true });
							return;
						}

					case EVPItemInfoState.Warning:
						{
							SetObjectStatusInternal(itemUiOwner, new VPItemInfoStatusInfoWarning(VPGlobalLanguageManager.Instance.GetText(5000117)) { IsGenericInfo = true });
							return;
						}

					default:
						return;
				}
			}
			}

			// Reached when the owner does not summarize. Restarting from obj.ItemOwner, the owner
			// itself, makes the next GetItemOwner return the grandparent.
			if (obj is IVPItem)
				SetOwnerStatus(((IVPItem) obj).ItemOwner as IVPItemUIOwner, itemInfoStatusInfo);
		}

		/// <summary>
		/// Errors are always accepted. A consistency warning is refused once IsConsistencyError is
		/// set, and a compile warning once IsError is set. Any other state is accepted. With both
		/// flags on a child, the error propagates first, so the owner ends up showing only the
		/// error.
		/// </summary>
		private static bool IsItAllowedToSetTheStatus(IVPItemUIOwner itemUIOwner, EVPItemInfoState itemInfoState)
		{
			if (itemUIOwner?.ItemUI?.ItemInfo == null)
				return false;
			switch (itemInfoState)
			{
				case EVPItemInfoState.ConsistencyError:
				case EVPItemInfoState.HardwareConsistencyError:
				case EVPItemInfoState.Error:
					return true;

				case EVPItemInfoState.ConsistencyWarning:
				case EVPItemInfoState.HardwareConsistencyWarning:
					// Errors should overrule Warnings, so if we already have an error do not set Warnings!
					if (itemUIOwner.ItemUI.ItemInfo.IsConsistencyError)
						return false;
					break;

				case EVPItemInfoState.Warning:
					// Errors should overrule Warnings, so if we already have an error do not set Warnings!
					if (itemUIOwner.ItemUI.ItemInfo.IsError)
						return false;
					break;
			}
			return true;
		}

		private static bool IsHardwareConsistencyStatus(IVPItemInfoStatusInfo itemInfoStatusInfo, IVPItem objItem)
		{
			return (itemInfoStatusInfo.ItemInfoState == EVPItemInfoState.HardwareConsistencyError || itemInfoStatusInfo.ItemInfoState == EVPItemInfoState.HardwareConsistencyWarning) && objItem.ItemData.ItemClass?.Value == "component";
		}

		/// <summary>
		/// A generic status fills only empty fields, so an owner's own details win. Example: an
		/// owner with its own message "X" and IsGenericInfo false receives a generic error. Source
		/// and Description are filled if empty, Message stays "X", and IsGenericInfo stays false,
		/// so recursive resets leave that record alone.
		/// </summary>
		private static void SetItemUiInfo(IVPItemUIErrorInfo info, IVPItemInfoStatusInfo itemInfoStatusInfo)
		{
			if (itemInfoStatusInfo.IsGenericInfo)
			{
				if (string.IsNullOrEmpty(info.Source))
					info.Source = itemInfoStatusInfo.Source;

				if (string.IsNullOrEmpty(info.Description))
					info.Description = itemInfoStatusInfo.DescriptionText;

				// Do not overwrite actual error messages with a generic error or warning for the status text
				if (string.IsNullOrEmpty(info.Message))
				{
					info.Message = itemInfoStatusInfo.MessageText;
					info.IsGenericInfo = true;
				}
			}
			else
			{
				info.Source = itemInfoStatusInfo.Source;
				info.Description = itemInfoStatusInfo.DescriptionText;
				info.Message = itemInfoStatusInfo.MessageText;
				info.IsGenericInfo = false;
			}
		}

		/// <summary>
		/// Each call queues work only when its flag is already set, so clean items cost nothing.
		/// </summary>
		public static void ResetAllErrorsAndWarnings(this IVPItemUIOwner itemUIOwner)
		{
			itemUIOwner.ResetCompileErrorAsync();
			itemUIOwner.ResetCompileWarningAsync();
			itemUIOwner.ResetConsistencyErrorAsync();
			itemUIOwner.ResetConsistencyWarningAsync();
		}

		public static void ResetCompileError(this IVPItemUIOwner itemUIOwner)
		{
			try
			{
				// Error and Warning share one reset branch, so this also clears the warning
				// record.
				itemUIOwner.ResetObjectStateStatus(EVPItemInfoState.Error);
			}
			catch (Exception error)
			{
				VPLoggingFunctions.Error(itemUIOwner, error);
			}
		}

		public static void ResetCompileErrorAsync(this IVPItemUIOwner itemUIOwner)
		{
			try
			{
				// ItemUI and ItemInfo are read without null checks; a failure there is logged by
				// the catch.
				if (itemUIOwner.ItemUI.ItemInfo.IsError)
					VPApplicationDispatcherContainer.BackgroundAction<IVPItemUIOwner>(ResetCompileError, itemUIOwner);
			}
			catch (Exception error)
			{
				VPLoggingFunctions.Error(itemUIOwner, error);
			}
		}

		public static void ResetCompileWarningAsync(this IVPItemUIOwner itemUIOwner)
		{
			try
			{
				if (itemUIOwner.ItemUI.ItemInfo.IsWarning)
					VPApplicationDispatcherContainer.BackgroundAction<IVPItemUIOwner>(ResetCompileWarning, itemUIOwner);
			}
			catch (Exception error)
			{
				VPLoggingFunctions.Error(itemUIOwner, error);
			}
		}

		public static void ResetCompileWarning(this IVPItemUIOwner itemUIOwner)
		{
			try
			{
				// Clears the compile error record too, as it shares the branch with Warning.
				itemUIOwner.ResetObjectStateStatus(EVPItemInfoState.Warning);
			}
			catch (Exception error)
			{
				VPLoggingFunctions.Error(itemUIOwner, error);
			}
		}

		public static void ResetConsistencyError(this IVPItemUIOwner itemUIOwner)
		{
			try
			{
				// Clears both consistency records, the warning as well as the error.
				itemUIOwner.ResetObjectStateStatus(EVPItemInfoState.ConsistencyError);
			}
			catch (Exception error)
			{
				VPLoggingFunctions.Error(itemUIOwner, error);
			}
		}

		public static void ResetConsistencyErrorAsync(this IVPItemUIOwner itemUIOwner)
		{
			try
			{
				if (itemUIOwner.ItemUI.ItemInfo.IsConsistencyError)
					VPApplicationDispatcherContainer.BackgroundAction<IVPItemUIOwner>(ResetConsistencyError, itemUIOwner);
			}
			catch (Exception error)
			{
				VPLoggingFunctions.Error(itemUIOwner, error);
			}
		}

		public static void ResetConsistencyWarning(this IVPItemUIOwner itemUIOwner)
		{
			try
			{
				itemUIOwner.ResetObjectStateStatus(EVPItemInfoState.ConsistencyWarning);
			}
			catch (Exception error)
			{
				VPLoggingFunctions.Error(itemUIOwner, error);
			}
		}

		public static void ResetConsistencyWarningAsync(this IVPItemUIOwner itemUIOwner)
		{
			try
			{
				if (itemUIOwner.ItemUI.ItemInfo.IsConsistencyWarning)
					VPApplicationDispatcherContainer.BackgroundAction<IVPItemUIOwner>(ResetConsistencyWarning, itemUIOwner);
			}
			catch (Exception error)
			{
				VPLoggingFunctions.Error(itemUIOwner, error);
			}
		}

		/// <summary>
		/// Clearing IsGenericInfo too means a later generic status will mark the record generic
		/// again.
		/// </summary>
		private static void ResetItemUiInfo(IVPItemUIErrorInfo info)
		{
			if (info == null)
				return;

			info.Source = null;
			info.Description = null;
			info.Message = null;
			info.IsGenericInfo = false;
		}

		/// <summary>
		/// The directly reset item always loses its record. Owners reached by recursion lose it
		/// only when it holds copied generic text, not their own error.
		/// </summary>
		private static bool ShouldResetObjectStatusInternal(IVPItemUIErrorInfo info, bool isRecursion)
		{
			// Reset item if we are not in a recursive call or the information is generic
			if (!isRecursion || info.IsGenericInfo)
			{
				ResetItemUiInfo(info);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Resets this item, then every owner up the chain with isRecursion true, and only then
		/// looks in this item's subtree for a descendant still flagged. That order lets owners
		/// whose other children still fail be marked again. If this item is itself a summarizing
		/// owner, it can get the generic marker back.
		/// </summary>
		private static void ResetObjectStateStatus(this IVPItemUIOwner itemUIOwner, EVPItemInfoState itemInfoState, bool isRecursion = false)
		{
			if (itemUIOwner == null)
				return;

			// Without an info panel nothing is cleared here, but the climb to owners and the
			// descendant check still run.
			if (itemUIOwner.ItemUI.IsItemInfo)
			{
				switch (itemInfoState)
				{
					case EVPItemInfoState.ConsistencyError:
					case EVPItemInfoState.ConsistencyWarning:
					case EVPItemInfoState.HardwareConsistencyError:
					case EVPItemInfoState.HardwareConsistencyWarning:
						if (ShouldResetObjectStatusInternal(itemUIOwner.ItemUI.ItemInfo.ConsistencyErrorInfo, isRecursion))
							itemUIOwner.ItemUI.ItemInfo.IsConsistencyError = false;
						if (ShouldResetObjectStatusInternal(itemUIOwner.ItemUI.ItemInfo.ConsistencyWarningInfo, isRecursion))
							itemUIOwner.ItemUI.ItemInfo.IsConsistencyWarning = false;
						break;

					case EVPItemInfoState.Error:
					case EVPItemInfoState.Warning:
						if (ShouldResetObjectStatusInternal(itemUIOwner.ItemUI.ItemInfo.ErrorInfo, isRecursion))
							itemUIOwner.ItemUI.ItemInfo.IsError = false;
						if (ShouldResetObjectStatusInternal(itemUIOwner.ItemUI.ItemInfo.WarningInfo, isRecursion))
							itemUIOwner.ItemUI.ItemInfo.IsWarning = false;
						break;
				}
			}

			// Each recursive level also runs the descendant check below on its own subtree,
			// starting with the topmost owner.
			ResetObjectStateStatus(GetItemOwner(itemUIOwner) as IVPItemUIOwner, itemInfoState, true);

			// Only one descendant is re-raised per level: the first found by the rules in
			// GetSubItemWithItemInfoStatus.
			var subItemWithItemInfoStatus = GetSubItemWithItemInfoStatus(itemUIOwner, itemInfoState);
			if (subItemWithItemInfoStatus == null)
				return;

			if (subItemWithItemInfoStatus.ItemUI.ItemInfo.IsConsistencyError)
				SetOwnerStatus(subItemWithItemInfoStatus, new VPItemInfoStatusInfoConsistencyError());

			if (subItemWithItemInfoStatus.ItemUI.ItemInfo.IsConsistencyWarning)
				SetOwnerStatus(subItemWithItemInfoStatus, new VPItemInfoStatusInfoConsistencyWarning());

			// Runs for consistency resets too, so that descendant's compile error and warning are
			// also re-propagated.
			SetErrorWarningStatusOfOwner(subItemWithItemInfoStatus);
		}

		/// <summary>
		/// Error first: once an owner holds the generic error, IsItAllowedToSetTheStatus stops the
		/// warning there.
		/// </summary>
		private static void SetErrorWarningStatusOfOwner(IVPItemUIOwner itemUIOwner)
		{
			if (itemUIOwner.ItemUI.ItemInfo.IsError)
				SetOwnerStatus(itemUIOwner, new VPItemInfoStatusInfoError());

			if (itemUIOwner.ItemUI.ItemInfo.IsWarning)
				SetOwnerStatus(itemUIOwner, new VPItemInfoStatusInfoWarning());
		}

		/// <summary>
		/// Searches the flattened subtree in pre-order and prefers errors over warnings. For
		/// consistency states that means the first item with IsConsistencyError, else the first
		/// with IsConsistencyWarning. Returns null for non-VPItem owners, for items without
		/// sub-items, and for other states.
		/// </summary>
		private static IVPItemUIOwner GetSubItemWithItemInfoStatus(IVPItemUIOwner itemUIOwner, EVPItemInfoState itemInfoState)
		{
			if (itemUIOwner is VPItem && ((VPItem) itemUIOwner).SubItems.Any())
			{
				var allSubItemsWhichAreItemUiOwner = GetAllSubItemsWhichAreItemUiOwner(itemUIOwner).ToList();
				switch (itemInfoState)
				{
					case EVPItemInfoState.ConsistencyError:
					case EVPItemInfoState.ConsistencyWarning:
					case EVPItemInfoState.HardwareConsistencyError:
					case EVPItemInfoState.HardwareConsistencyWarning:
						var iVpItemUiOwner1 = allSubItemsWhichAreItemUiOwner.FirstOrDefault(x =>
						{
							var itemUiOwner = x;
							return itemUiOwner != null && itemUiOwner.ItemUI.IsItemInfo && itemUiOwner.ItemUI.ItemInfo.IsConsistencyError;
						});
						if (iVpItemUiOwner1 != null)
							return iVpItemUiOwner1;

						var iVpItemUiOwner2 = allSubItemsWhichAreItemUiOwner.FirstOrDefault(x =>
						{
							var itemUiOwner = x;
							return itemUiOwner != null && itemUiOwner.ItemUI.IsItemInfo && itemUiOwner.ItemUI.ItemInfo.IsConsistencyWarning;
						});
						if (iVpItemUiOwner2 != null)
							return iVpItemUiOwner2;
						break;

					case EVPItemInfoState.Error:
					case EVPItemInfoState.Warning:
						var iVpItemUiOwner3 = allSubItemsWhichAreItemUiOwner.FirstOrDefault(x =>
						{
							var itemUiOwner = x;
							return itemUiOwner != null && itemUiOwner.ItemUI.IsItemInfo && itemUiOwner.ItemUI.ItemInfo.IsError;
						});
						if (iVpItemUiOwner3 != null)
							return iVpItemUiOwner3;

						var iVpItemUiOwner4 = allSubItemsWhichAreItemUiOwner.FirstOrDefault(x =>
						{
							var itemUiOwner = x;
							return itemUiOwner != null && itemUiOwner.ItemUI.IsItemInfo && itemUiOwner.ItemUI.ItemInfo.IsWarning;
						});
						if (iVpItemUiOwner4 != null)
							return iVpItemUiOwner4;
						break;
				}
			}

			return null;
		}

		/// <summary>
		/// Pre-order list: each sub-item is followed by its own descendants. Sub-items that are not
		/// IVPItemUIOwner are skipped along with everything below them. SubItems is copied with
		/// ToList before the loop.
		/// </summary>
		private static IEnumerable<IVPItemUIOwner> GetAllSubItemsWhichAreItemUiOwner(IVPItemUIOwner itemUIOwner)
		{
			var item = itemUIOwner as IVPItem;
			if (item == null || !item.SubItems.Any())
				return new List<IVPItemUIOwner>();

			var result = new List<IVPItemUIOwner>();
			foreach (var subItem in item.SubItems.ToList().OfType<IVPItemUIOwner>())
			{
				result.Add(subItem);
				result.AddRange(GetAllSubItemsWhichAreItemUiOwner(subItem));
			}

			return result;
		}
		#endregion
	}
}
