using System;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Margins;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives {

	/// <summary>
	/// Provides a printer view margin that shows the page number.
	/// </summary>
    [DesignTimeVisible(false)]
    public class PrinterPageNumberMargin : Control, IPrinterViewMargin {

		/// <summary>
		/// Initializes static members of the <see cref="PrinterPageNumberMargin"/> class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static PrinterPageNumberMargin() {
			// Points the default style key at this type so the theme style defined for it is used
			// rather than the plain Control style.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PrinterPageNumberMargin), new FrameworkPropertyMetadata(typeof(PrinterPageNumberMargin)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PrinterPageNumberMargin"/> class.
		/// </summary>
		/// <param name="view">An <see cref="IPrinterView"/> implementation.</param>
		public PrinterPageNumberMargin(IPrinterView view) {
			// A null view throws. A missing editor or missing print settings leaves the margin
			// visible; only an IsPageNumberMarginVisible of false collapses it.
			if (view == null)
				throw new ArgumentNullException("view");

			// Initialize data
			if ((view.SyntaxEditor != null) && (view.SyntaxEditor.PrintSettings != null) && (!view.SyntaxEditor.PrintSettings.IsPageNumberMarginVisible))
				this.Visibility = Visibility.Collapsed;
		}

		#region IKeyedObject Implementation

		/// <summary>
		/// Gets the unique key that identifies this object.
		/// </summary>
		/// <value></value>
		/// <returns>A <see cref="String"></see> containing the unique key that identifies this object.</returns>
		string ActiproSoftware.Text.Utility.IKeyedObject.Key { get { return "Page Number"; } }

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
		public virtual PrinterViewMarginPlacement Placement { get { return PrinterViewMarginPlacement.Bottom; } }

		/// <summary>
		/// Gets the <see cref="FrameworkElement"/>.
		/// </summary>
		/// <value></value>
		/// <returns>A <see cref="FrameworkElement"/> object.</returns>
		public FrameworkElement VisualElement { get { return this; } }

		#endregion

	}
}
