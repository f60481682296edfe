using System;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Utility;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.TextFormatting {
	/// <summary>
	/// Represents a collection of <see cref="TextViewLineLayout"/> instances.
	/// </summary>
	internal class TextViewLineLayoutCollection : SimpleObservableCollection<TextViewLineLayout>, IIndexedTextRangeProviderCollection {

		#region Properties

		#region FullyVisibleCount
		/// <summary>
		/// Gets the number of fully visible text lines.
		/// </summary>
		/// <value>The number of lines.</value>
		internal int FullyVisibleCount {
			// Clamped at zero. Example: one line flagged both first and last partial gives 1 - 1 -
			// 1 = -1, reported as 0.
			get { return Math.Max(0, this.Count - (this.IsFirstLinePartiallyVisible ? 1 : 0) - (this.IsLastLinePartiallyVisible ? 1 : 0)); }
		}
		#endregion

		#region IsFirstLinePartiallyVisible
		/// <summary>
		/// Determines if the first line is partially visible.
		/// </summary>
		internal bool IsFirstLinePartiallyVisible {
			get;
			set;
		}
		#endregion

		#region IsLastLinePartiallyVisible
		/// <summary>
		/// Determines if the last line is partially visible.
		/// </summary>
		internal bool IsLastLinePartiallyVisible {
			get;
			set;
		}
		#endregion

		#region RequestedFirstVisiblePosition
		/// <summary>
		/// The requested first visible text position.
		/// </summary>
		internal TextPosition? RequestedFirstVisiblePosition {
			// Null means no move was requested. PerformLayout sets it when the view should scroll
			// up to fill space below.
			get;
			set;
		}
		#endregion

		#region RequestedFirstVisiblePositionPixelDelta
		/// <summary>
		/// The requested first visible text position pixel offset.
		/// </summary>
		internal double? RequestedFirstVisiblePositionPixelDelta {
			get;
			set;
		}
		#endregion

		#endregion

		#region IIndexedTextRangeProviderCollection Members
		/// <summary>
		/// Lets the group's binary search treat the lines as indexed range providers.
		/// </summary>
		int IIndexedTextRangeProviderCollection.GetCount() {
			return this.Count;
		}

		ITextRangeProvider IIndexedTextRangeProviderCollection.GetItem(int index) {
			return this[index];
		}
		#endregion

	}
}
