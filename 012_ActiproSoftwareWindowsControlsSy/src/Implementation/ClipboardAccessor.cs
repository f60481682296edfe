namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation {

	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Security.Permissions;
	using System.Windows;
	using System.Windows.Threading;

	/// <summary>
	/// Accesses the system clipboard using a dispatcher to avoid threading issues.
	/// </summary>
	/// <remarks>
	/// This API supports the infrastructure and is not intended to be called directly from your code.
	/// </remarks>
	internal static class ClipboardAccessor {

		private static IDataStore clipboardDataStore;
		private static bool? hasAllClipboardPermission;

		/// <summary>
		/// These format names flag block and full-line text. Data stored under them is matched only
		/// by the exact string.
		/// </summary>
		public const string BlockTextFlagFormat = "MSDEVColumnSelect";
		public const string FullLineTextFlagFormat = "VisualStudioEditorOperationsLineCutCopyClipboardTag";

		#region CallerHasAllClipboardPermission

		/// <summary>
		/// Returns a value indicating whether all code has permissions to call clipboard methods.
		/// </summary>
		/// <returns>If all code has permission to call clipboard methods, then true; otherwise false.</returns>
		internal static bool CallerHasAllClipboardPermission() {
			if (hasAllClipboardPermission == null) {
				// The demand runs only once. Its result is true unless it throws
				// SecurityException, and it is cached for the life of the process.
				hasAllClipboardPermission = true;
				try {
					UIPermission permission = new UIPermission(UIPermissionClipboard.AllClipboard);
					permission.Demand();
				}
				catch (System.Security.SecurityException) {
					hasAllClipboardPermission = false;
				}
			}
			return hasAllClipboardPermission.Value;
		}

		#endregion

		#region CreateDataStore

		/// <summary>
		/// Creates a data store.
		/// </summary>
		/// <returns>
		/// An <see cref="IDataStore"/> that stores data in memory, and also on the clipboard if the caller has permissions to do so.
		/// </returns>
		internal static IDataStore CreateDataStore() {
			if (ClipboardAccessor.CallerHasAllClipboardPermission())
				return new DataObjectDataStore();
			else
				return new SimpleDataStore();
		}

		#endregion

		#region GetDataStore

		/// <summary>
		/// Gets the data from the clipboard in an <see cref="IDataStore"/> wrapper.
		/// </summary>
		/// <returns>
		/// The <see cref="IDataStore"/> data source containing the data from the clipboard, or a null reference if not able to get the data.
		/// </returns>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		internal static IDataStore GetDataStore() {
			if (CallerHasAllClipboardPermission()) {
				try {
					return new DataObjectDataStore(Clipboard.GetDataObject());
				}
				catch (System.SystemException) {}
				return null;
			}
			// Without permission, the clipboard is only the static store last passed to
			// SetDataStore. It is shared process-wide and is null until then.
			return clipboardDataStore;
		}

		#endregion

		#region SetDataStore

		/// <summary>
		/// Sets the data to the clipboard.
		/// </summary>
		/// <param name="dataStore">The <see cref="IDataStore"/> containing the data for the clipboard.</param>
		/// <returns>True if the dataStore was set to the clipboard; otherwise False.</returns>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		internal static bool SetDataStore(IDataStore dataStore) {
			if (dataStore == null) return false;
			if (CallerHasAllClipboardPermission()) {
				IDataObject dataObject = dataStore.ToDataObject();
				if (dataObject != null) {
					try {
						// Passing true asks the clipboard to keep the data after the application
						// exits.
						Clipboard.SetDataObject(dataObject, true);
					}
					catch (System.SystemException) { 
						return false;
					}
				}
				// A null data object writes nothing and reports false.
				return (dataObject != null);
			}
			else {
				clipboardDataStore = dataStore;
				return true;
			}
		}

		#endregion

	}
}
