namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation {
	using System;
	using ActiproSoftware.Text;
	using ActiproSoftware.Windows.Controls.SyntaxEditor;
	/// <summary>
	/// Implements helper methods.
	/// </summary>
	/// <remarks>
	/// This API supports the infrastructure and is not intended to be called directly from your code. 
	/// </remarks>
	internal static class Helper {

		/// <summary>
		/// Returns the given snapshot offset after being mapped into the current view. 
		/// </summary>
		/// <param name="view">The <see cref="ITextView"/> to resolve the visible offset on.</param>
		/// <param name="snapshotOffset">A <see cref="TextSnapshotOffset"/> specifying the offset to resolve.</param>
		/// <param name="affinityBefore">If affinity before is active.</param>
		/// <returns>The offset of the character containing visible text. The visible text will be returned
		/// if the character is not hidden. Note that a character may have collapsed text before/after it
		/// which is not yet taken into account by this method.</returns>
		internal static int GetVisibleOffset(ITextView view, TextSnapshotOffset snapshotOffset, bool affinityBefore) {
			if (view == null)
				throw new ArgumentNullException("view");
			int offset = snapshotOffset.Offset;
			ICollapsedRegionManager collapsedRegionManager = view.CollapsedRegionManager;
			if (collapsedRegionManager != null) {
				// When the offset lies inside a collapsed range, it snaps to that range's start if
				// affinityBefore is set, otherwise to its end. For example, a range of 10–20 and
				// an offset of 15 give 10 or 20. A deleted range leaves the offset as given.
				TextSnapshotRange collapsedRange = collapsedRegionManager.GetCollapsedRange(snapshotOffset);
				if (!collapsedRange.IsDeleted)
					offset = (affinityBefore ? collapsedRange.StartOffset : collapsedRange.EndOffset);
			}
			return offset;
		}

	}
}
