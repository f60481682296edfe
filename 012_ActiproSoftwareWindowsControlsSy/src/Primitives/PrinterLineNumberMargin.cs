using System;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Margins;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives {

	/// <summary>
	/// Provides a printer view margin that shows a line number.
	/// </summary>
    [DesignTimeVisible(false)]
    public class PrinterLineNumberMargin : TextLineNumberMarginBase, IPrinterViewMargin {

		/// <summary>
		/// Initializes static members of the <see cref="PrinterLineNumberMargin"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static PrinterLineNumberMargin() {
			// Points the default style key at this type so the theme style defined for it is used
			// rather than the plain Control style.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PrinterLineNumberMargin), new FrameworkPropertyMetadata(typeof(PrinterLineNumberMargin)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PrinterLineNumberMargin"/> class.
		/// </summary>
		/// <param name="view">An <see cref="IPrinterView"/> implementation.</param>
		public PrinterLineNumberMargin(IPrinterView view) : base(view) {
			// The base constructor has already thrown for a null view and hooked the view's
			// events. Here the margin collapses only when print settings exist and
			// IsLineNumberMarginVisible is false. Width sizing and drawing come from
			// TextLineNumberMarginBase, which skips both while collapsed.
			if ((view != null) && (view.SyntaxEditor != null) && (view.SyntaxEditor.PrintSettings != null) && (!view.SyntaxEditor.PrintSettings.IsLineNumberMarginVisible))
				this.Visibility = Visibility.Collapsed;
		}

		#region IKeyedObject Implementation

		/// <summary>
		/// Gets the unique key that identifies this object.
		/// </summary>
		/// <value></value>
		/// <returns>A <see cref="String"></see> containing the unique key that identifies this object.</returns>
		string ActiproSoftware.Text.Utility.IKeyedObject.Key { get { return "Line Number"; } }

		#endregion

		#region IOrderable Implementation

		/// <summary>
		/// Gets the orderings for this object.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// An <see cref="T:System.Collections.Generic.IEnumerable`1"></see> containing a set of named
		/// values.
		/// </returns>
		public virtual IEnumerable<ActiproSoftware.Text.Utility.Ordering> Orderings { get { return null; } }

		#endregion

		#region IPrinterViewMargin Implementation

		/// <summary>
		/// Gets the <see cref="PrinterViewMarginPlacement"/>.
		/// </summary>
		/// <value></value>
		/// <returns>A <see cref="PrinterViewMarginPlacement"/> value.</returns>
		public virtual PrinterViewMarginPlacement Placement { get { return PrinterViewMarginPlacement.Left; } }

		#endregion

	}
}
