#define CODE_ANALYSIS

using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Automation.Peers
{
	/// <summary>
	/// Exposes <see cref="SyntaxEditor"/> types to UI automation.
	/// </summary>
    public class SyntaxEditorAutomationPeer : FrameworkElementAutomationPeer, IValueProvider, IMultipleViewProvider, ITextProvider
    {
		// Private members
		private static readonly int[] fourWaySplitViews = new[] { 1, 2, 3, 4 };
		/// <summary>
		/// View IDs are EditorViewPlacement values. ID 1 is always present, a horizontal split adds
		/// 2, a vertical split adds 3, and both splits give all four.
		/// </summary>
		private static readonly int[] horizontalSplitViews = new[] { 1, 2 };
		private static readonly int[] noSplitViews = new[] { 1 };
		private static readonly int[] verticalSplitViews = new[] { 1, 3 };

		/// <summary>
		/// Initializes a new instance of the <see cref="SyntaxEditorAutomationPeer"/> class.
		/// </summary>
		/// <param name="owner">The owning <see cref="SyntaxEditor"/>.</param>
        /// <exception cref="ArgumentNullException"><paramref name="owner"/> is <see langword="null"/>.</exception>
        public SyntaxEditorAutomationPeer(SyntaxEditor owner) : base(owner)
        {
		}

		/// <summary>
		/// Gets the supported views.
		/// </summary>
		/// <param name="hasHorizontalSplit">Whether a horizontal split exists.</param>
		/// <param name="hasVerticalSplit">Whether a vertical split exists.</param>
		private static int[] GetSupportedViews(bool hasHorizontalSplit, bool hasVerticalSplit)
		{
			// The returned arrays are shared static instances, so callers must not modify them.
			if (hasHorizontalSplit)
			{
				if (!hasVerticalSplit)
					return horizontalSplitViews;
				return fourWaySplitViews;
			}
			if (hasVerticalSplit)
				return verticalSplitViews;
			return noSplitViews;
		}

		/// <summary>
		/// Raises the <see cref="SyntaxEditor"/> current view property changed event, if needed.
		/// </summary>
		/// <param name="oldValue">The old value.</param>
		/// <param name="newValue">The new value.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RaiseCurrentViewPropertyChangedEvent(IEditorView oldValue, IEditorView newValue)
		{
			// Check if the value changed
			if (!Object.ReferenceEquals(oldValue, newValue))
				RaisePropertyChangedEvent(MultipleViewPatternIdentifiers.CurrentViewProperty, oldValue != null ? (int)oldValue.Placement : 0, newValue != null ? (int)newValue.Placement : 0);
		}

		/// <summary>
		/// Raises the <see cref="SyntaxEditor"/> supported views changed event for <see cref="SyntaxEditor.HasHorizontalSplit"/>, if needed.
		/// </summary>
		/// <param name="oldValue">The old value.</param>
		/// <param name="newValue">The new value.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RaiseHorizontalSupportedViewsPropertyChangedEvent(bool oldValue, bool newValue)
		{
			// Check if the value changed
			if (oldValue != newValue)
			{
				// Only the horizontal flag changed, so the old and new sets both use the current
				// vertical flag. For example, with a vertical split and horizontal going from
				// false to true, this reports {1, 3} changing to {1, 2, 3, 4}.
				var owner = (SyntaxEditor)this.Owner;
				var oldSupportedViews = GetSupportedViews(oldValue, owner.HasVerticalSplit);
				var newSupportedViews = GetSupportedViews(newValue, owner.HasVerticalSplit);
				RaisePropertyChangedEvent(MultipleViewPatternIdentifiers.SupportedViewsProperty, oldSupportedViews, newSupportedViews);
			}
		}

		/// <summary>
		/// Raises the <see cref="SyntaxEditor"/> read-only property changed event, if needed.
		/// </summary>
		/// <param name="oldValue">The old value.</param>
		/// <param name="newValue">The new value.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RaiseIsReadOnlyPropertyChangedEvent(bool oldValue, bool newValue)
		{
			// Check if the value changed
			if (oldValue != newValue)
				RaisePropertyChangedEvent(ValuePatternIdentifiers.IsReadOnlyProperty, oldValue, newValue);
		}

		/// <summary>
		/// Raises the <see cref="SyntaxEditor"/> supported views changed event for <see cref="SyntaxEditor.HasVerticalSplit"/>, if needed.
		/// </summary>
		/// <param name="oldValue">The old value.</param>
		/// <param name="newValue">The new value.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RaiseVerticalSupportedViewsPropertyChangedEvent(bool oldValue, bool newValue)
		{
			// Check if the value changed
			if (oldValue != newValue)
			{
				// Mirror of the horizontal case: the horizontal flag is read live and only the
				// vertical flag varies. For example, with no horizontal split and vertical going
				// from true to false, this reports {1, 3} changing to {1}.
				var owner = (SyntaxEditor)this.Owner;
				var oldSupportedViews = GetSupportedViews(owner.HasHorizontalSplit, oldValue);
				var newSupportedViews = GetSupportedViews(owner.HasHorizontalSplit, newValue);
				RaisePropertyChangedEvent(MultipleViewPatternIdentifiers.SupportedViewsProperty, oldSupportedViews, newSupportedViews);
			}
		}

		/// <summary>
		/// Creates a new <see cref="TextRangeProvider"/> for the specified <see cref="ActiproSoftware.Text.TextRange"/>.
		/// </summary>
		/// <param name="editor">The <see cref="SyntaxEditor"/> owning the text range.</param>
		/// <param name="textRange">The <see cref="ActiproSoftware.Text.TextRange"/> to adapt.</param>
		protected virtual TextRangeProvider CreateTextRangeProvider(SyntaxEditor editor, ActiproSoftware.Text.TextRange textRange)
		{
			// Every range this peer returns is created here, so overriding this customizes all of
			// them.
			return new TextRangeProvider(editor, textRange);
		}

		/// <summary>
		/// Returns a <see cref="AutomationControlType"/> for the item that is associated with this AutomationPeer.
		/// </summary>
		protected override AutomationControlType GetAutomationControlTypeCore()
		{
			return AutomationControlType.Text;
		}

		/// <summary>
		/// Returns the name of the class associated with the AutomationPeer.
		/// </summary>
		protected override string GetClassNameCore()
		{
			// The runtime type is used, so a subclass of SyntaxEditor reports its own class name.
			return this.Owner.GetType().Name;
		}

		/// <summary>
		/// Returns an automation peer for the standard control pattern of a specified type.
		/// </summary>
		/// <param name="patternInterface">The <see cref="PatternInterface"/> value for which a standard control pattern AutomationPeer is requested.</param>
		public override object GetPattern(PatternInterface patternInterface)
		{
			// The same peer object serves the MultipleView, Text and Value patterns. Any other
			// pattern gets null.
			if ((patternInterface == System.Windows.Automation.Peers.PatternInterface.MultipleView) || (patternInterface == System.Windows.Automation.Peers.PatternInterface.Text) || (patternInterface == System.Windows.Automation.Peers.PatternInterface.Value))
				return this;
			return null;
		}

		/// <summary>
		/// Gives the <see cref="SyntaxEditor"/> keyboard focus.
		/// </summary>
		/// <exception cref="InvalidOperationException">This <see cref="UIElement.IsEnabled"/> is not enabled.</exception>
		/// <exception cref="InvalidOperationException">This <see cref="UIElement.Focusable"/> is not focusable.</exception>
		protected override void SetFocusCore()
		{
			// Try to give the element focus
			var ownerElement = this.Owner;
			if (ownerElement != null)
			{
				// If the editor itself cannot take focus, focus goes to its first focusable
				// descendant. Only when both fail does the base implementation run.
				if (ownerElement.Focus())
					return;

				// Try to focus a focusable child
				var focusableChildElement = ActiproSoftware.Windows.Media.VisualTreeHelperExtended.GetFirstFocusableDescendant(ownerElement);
				if ((focusableChildElement != null) && (focusableChildElement.Focus()))
					return;
			}

			// Call the base
			base.SetFocusCore();
		}

		#region IMultipleView Explicit Members

		/// <summary>
		/// Gets the current view that's shown in the control.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		int IMultipleViewProvider.CurrentView
		{
			get
			{
				// Get the view
				var view = ((SyntaxEditor)this.Owner).ActiveView;
				// 0 means no view. It is not in any supported-views array, and
				// RaiseCurrentViewPropertyChangedEvent also uses 0 for a null view.
				if (view == null)
					return 0;

				// Return the placement, which matches the enum value
				return (int)view.Placement;
			}
		}

		/// <summary>
		/// Gets the supported views.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		int[] IMultipleViewProvider.GetSupportedViews()
		{
			var owner = (SyntaxEditor)this.Owner;
			return GetSupportedViews(owner.HasHorizontalSplit, owner.HasVerticalSplit);
		}

		/// <summary>
		/// Gets the view name.
		/// </summary>
		/// <param name="viewId">The view ID.</param>
		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		string IMultipleViewProvider.GetViewName(int viewId)
		{
			var owner = (SyntaxEditor)this.Owner;
			if ((owner.HasHorizontalSplit) && (owner.HasVerticalSplit))
			{
				// An ID with no case here, including 1, gets "LowerRight". An unexpected ID
				// returns a name and never throws.
				switch (viewId)
				{
					case 2:
						return "UpperRight";
					case 3:
						return "LowerLeft";
					case 4:
						return "UpperLeft";
					default:
						return "LowerRight";
				}
			}

			// Horizontal split alone: the split adds ID 2 ("Upper"), and every other ID reads as
			// "Lower".
			if (owner.HasHorizontalSplit)
			{
				if (2 == viewId)
					return "Upper";
				return "Lower";
			}
			// Vertical split alone: the split adds ID 3 ("Left"), and every other ID reads as
			// "Right".
			if (owner.HasVerticalSplit)
			{
				if (3 == viewId)
					return "Left";
				return "Right";
			}
			return "Default";
		}

		/// <summary>
		/// Sets the current view that's shown in the control.
		/// </summary>
		/// <param name="viewId">The unique window identifier of the target window</param>
		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		void IMultipleViewProvider.SetCurrentView(int viewId)
		{
			// This only checks that the ID is a defined EditorViewPlacement, not that it is among
			// the current supported views. A defined placement with no view returns null from
			// GetView, and the call then does nothing.
			if (!Enum.IsDefined(typeof(EditorViewPlacement), viewId))
				throw new ArgumentException("ViewId is not a member of the supported views collection");

			var view = ((SyntaxEditor)this.Owner).GetView((EditorViewPlacement)viewId);
			if (view != null)
				view.Activate();
		}

		#endregion // IMultipleView Explicit Members

		#region IText Explicit Members

		/// <summary>
		/// Gets a <see cref="T:System.Windows.Automation.Text.TextPatternRange"/> that represents the whole markup of the document.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		ITextRangeProvider ITextProvider.DocumentRange
		{
			get
			{
				var editor = (SyntaxEditor)this.Owner;
				if (editor.Document != null)
				{
					// This covers the whole current snapshot. Edits made later are not reflected
					// in this range. Without a document the result is null.
					return CreateTextRangeProvider(editor, ((ActiproSoftware.Text.ITextRangeProvider)editor.Document.CurrentSnapshot).TextRange);
				}
				return null;
			}
		}

		/// <summary>
		/// Gets a <see cref="T:System.Windows.Automation.Text.TextPatternRange"/> array that represents the currently selected <see cref="T:System.Windows.UIElement">UIElements</see>.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		ITextRangeProvider[] ITextProvider.GetSelection()
		{
			var editor = (SyntaxEditor)this.Owner;
			if (editor.ActiveView != null)
			{
				// One provider per selection range. No active view or no ranges gives an empty
				// array, never null.
				var textRanges = editor.ActiveView.Selection.GetTextRanges();
				if (textRanges.Length > 0)
				{
					var textRangeProviders = new ITextRangeProvider[textRanges.Length];
					for (int i = 0; i < textRanges.Length; i++)
					{
						textRangeProviders[i] = this.CreateTextRangeProvider(editor, textRanges[i]);
					}
					return textRangeProviders;
				}
			}

			return new ITextRangeProvider[0];
		}

		/// <summary>
		/// Gets an array of <see cref="T:System.Windows.Automation.Text.TextPatternRange"/> objects that represent the 
		/// currently visible contents of the <see cref="T:System.Windows.UIElement"/>.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		ITextRangeProvider[] ITextProvider.GetVisibleRanges()
		{
			var editor = (SyntaxEditor)this.Owner;
			if (editor.ActiveView != null)
			{
				// One range per visible view line, in the order of VisibleViewLines, so wrapped or
				// split lines each get their own range.
				var visibleViewLineCount = editor.ActiveView.VisibleViewLines.Count;
				if (visibleViewLineCount > 0)
				{
					var textRangeProviders = new ITextRangeProvider[visibleViewLineCount];
					for (int i = 0; i < visibleViewLineCount; i++)
					{
						var viewLine = editor.ActiveView.VisibleViewLines[i];
						textRangeProviders[i] = this.CreateTextRangeProvider(editor, viewLine.TextRange);
					}
					return textRangeProviders;
				}
			}

			return new ITextRangeProvider[0];
		}

		/// <summary>
		/// Returns the degenerate (empty) text range nearest to the specified child element, if one can be determined; 
		/// otherwise, returns the <paramref name="childElement"/> parameter.
		/// </summary>
		/// <param name="childElement">The child element.</param>
		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		ITextRangeProvider ITextProvider.RangeFromChild(IRawElementProviderSimple childElement)
		{
			// Return null since no child elements are used
			return null;
		}

		/// <summary>
		/// Returns the degenerate (empty) text range nearest to the specified screen coordinates.
		/// </summary>
		/// <param name="screenLocation">The coordinates of the screen.</param>
		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		ITextRangeProvider ITextProvider.RangeFromPoint(Point screenLocation)
		{
			var editor = this.Owner as SyntaxEditor;
			if ((editor != null) && (editor.ActiveView != null))
			{
				// Represent the client coordinates relative to the editor
				var clientPoint = editor.PointFromScreen(screenLocation);

				// Map the element point to a position in the document
				var position = editor.ActiveView.LocationToPosition(clientPoint, LocationToPositionAlgorithm.BestFit);
				// LocationToPosition uses BestFit, so a point outside the text still maps to a
				// position near it.
				var offset = editor.ActiveView.PositionToOffset(position);
				// A zero-length range at the hit offset gives the degenerate range this member
				// must return.
				return CreateTextRangeProvider(editor, ActiproSoftware.Text.TextRange.FromSpan(offset, 0));
			}

			// No range
			return null;
		}

		/// <summary>
		/// Gets a value that specifies the supported text selection attribute.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		SupportedTextSelection ITextProvider.SupportedTextSelection
		{
			get { return System.Windows.Automation.SupportedTextSelection.Single; }
		}

		#endregion

		#region IValue Explicit Members

		/// <summary>
		/// Gets a value indicating whether the value of the <see cref="SyntaxEditor"/> is read-only.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		bool IValueProvider.IsReadOnly
		{
			// Read-only status follows the document, not the control's enabled state.
			get { return ((SyntaxEditor)this.Owner).IsDocumentReadOnly; }
		}

		/// <summary>
		/// Sets the value of an element.
		/// </summary>
		/// <param name="value">The value to set.</param>
		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		void IValueProvider.SetValue(string value)
		{
			// The enabled check runs first, so a disabled editor throws ElementNotEnabledException
			// even when value is null.
			if (!this.IsEnabled())
				throw new ElementNotEnabledException();
			if (value == null)
				throw new ArgumentNullException("value");

			var editor = (SyntaxEditor)this.Owner;
			if (editor.IsDocumentReadOnly)
				throw new InvalidOperationException();
			// With a document, the text is replaced through the document as a Typing change.
			// Without one, it falls back to the Text property.
			if (editor.Document != null)
				editor.Document.SetText(ActiproSoftware.Text.TextChangeTypes.Typing, value);
			else
				editor.Text = value;
		}

		/// <summary>
		/// Gets the value of an element.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		string IValueProvider.Value
		{
			get { return ((SyntaxEditor)this.Owner).Text; }
		}

		#endregion // IValue Explicit Members
    }
}
