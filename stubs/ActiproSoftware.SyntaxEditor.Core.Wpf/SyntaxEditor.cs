// Stand-in (ActiproSoftware SyntaxEditor), written from its callers in this project:
// the editor control with its document, settings and one view. It draws no text: the
// rendering engine is not rebuilt; the view keeps the selection and works out lines,
// columns and locations from the document and the editor's font.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Margins;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor {
	public class SyntaxEditor : Control {
		private IEditorDocument document;
		private int selectionEventSuspendCount;

		public SyntaxEditor() {
			RenderingCache = new RenderingCache(this);
			ActiveView = new EditorView(this, EditorViewPlacement.LowerRight);
			Document = new EditorDocument();
		}

		public IEditorDocument Document {
			get => document;
			set {
				if (document == value) return;
				if (document != null) document.TextChanged -= OnDocumentTextChanged;
				document = value;
				if (document != null) document.TextChanged += OnDocumentTextChanged;
				((EditorView)ActiveView).OnDocumentChanged();
			}
		}

		public string Text {
			get => document?.Text ?? string.Empty;
			set => document?.SetText(value);
		}

		public bool IsDocumentReadOnly => document != null && document.IsReadOnly;

		/// <summary>The view that has or last had the focus; this stand-in has one view and no splits.</summary>
		public IEditorView ActiveView { get; internal set; }
		public bool HasHorizontalSplit => false;
		public bool HasVerticalSplit => false;
		public IEditorView GetView(EditorViewPlacement placement) => ActiveView.Placement == placement ? ActiveView : null;

		public ICaret Caret => (EditorView)ActiveView;
		public MacroRecording MacroRecording { get; } = new MacroRecording();
		public PrintSettings PrintSettings { get; } = new PrintSettings();
		public RenderingCache RenderingCache { get; }
		public IHighlightingStyleRegistry HighlightingStyleRegistry { get; set; }
		public ObservableCollection<IEditorViewMarginFactory> ViewMarginFactories { get; } = new ObservableCollection<IEditorViewMarginFactory>();

		public bool AcceptsTab { get; set; } = true;
		public bool AllowCacheAllways { get; set; }
		public bool AreLineModificationMarksVisible { get; set; } = true;
		public int CachedLinesMaximum { get; set; } = 1000;
		public bool CanCutCopyBlankLineWhenNoSelection { get; set; } = true;
		public bool CanCutCopyDragWithHtml { get; set; } = true;
		public bool CanCutCopyDragWithRtf { get; set; } = true;
		public bool CanScrollPastDocumentEnd { get; set; }
		public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; } = ScrollBarVisibility.Auto;
		public bool IsCollapsibleRegionHighlightingEnabled { get; set; } = true;
		public bool IsCurrentLineHighlightingEnabled { get; set; }
		public bool IsIndicatorMarginVisible { get; set; }
		public bool IsMultiLine { get; set; } = true;
		public bool IsOutliningMarginVisible { get; set; } = true;
		public bool IsOverwriteModeActive { get; set; }
		public bool IsRulerMarginVisible { get; set; }
		public bool IsSelectionMarginVisible { get; set; } = true;
		public bool IsViewLineMeasureEnabled { get; set; }
		public bool IsVirtualSpaceAtLineEndEnabled { get; set; }
		public bool IsWordWrapEnabled { get; set; }
		public FontFamily LineNumberMarginFontFamily { get; set; }
		public TimeSpan ScrollBarAccelerationInterval { get; set; } = TimeSpan.FromMilliseconds(500);
		public int ScrollBarAccelerationMaximum { get; set; } = 4;
		public DataTemplate ScrollBarTrayLeftTemplate { get; set; }
		public DataTemplate ScrollBarTrayRightTemplate { get; set; }
		public bool SelectionCollapsesOnCopy { get; set; }
		public ScrollBarVisibility VerticalScrollBarVisibility { get; set; } = ScrollBarVisibility.Auto;

		/// <summary>The height of a line in the editor's font.</summary>
		public double LineHeight => Math.Ceiling(FontSize * FontFamily.LineSpacing);

		/// <summary>The width of a character, measured on '0' in the editor's font.</summary>
		public double CharacterWidth =>
			new FormattedText("0", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Brushes.Black).WidthIncludingTrailingWhitespace;

		public event EventHandler<EditorSnapshotChangedEventArgs> DocumentTextChanged;
		public event EventHandler<CutCopyDragEventArgs> CutCopyDrag;
		/// <summary>Occurs when a view's selection changed, unless selection events are suspended.</summary>
		public event EventHandler ViewSelectionChanged;

		/// <summary>The services of the type that the document's language offers; ordered by their orderings if asked.</summary>
		public IList<T> GetServices<T>(bool ordered) where T : class {
			List<T> services = document?.Language?.GetServices<T>().ToList() ?? new List<T>();
			if (ordered) {
				foreach (T service in services.ToList()) {
					if (!(service is IOrderable orderable) || orderable.Orderings == null) continue;
					foreach (Ordering ordering in orderable.Orderings) {
						int index = services.FindIndex(s => (s as IKeyedObject)?.Key == ordering.Key);
						if (index < 0) continue;
						services.Remove(service);
						index = services.FindIndex(s => (s as IKeyedObject)?.Key == ordering.Key);
						services.Insert(ordering.Placement == OrderPlacement.Before ? index : index + 1, service);
					}
				}
			}
			return services;
		}

		/// <summary>What lies at a point of the editor: its view, line and position.</summary>
		public IHitTestResult HitTest(Point location) => ((EditorView)ActiveView).HitTest(TranslatePoint(location, (EditorView)ActiveView));

		public bool IsSelectionModeAllowed(SelectionModes mode) => (SelectionModes.All & mode) == mode;

		public void RaiseCutCopyDragEvent(CutCopyDragEventArgs e) => CutCopyDrag?.Invoke(this, e);

		public void SuspendEditorViewSelectionEvents() => selectionEventSuspendCount++;

		public void ResumeEditorViewSelectionEvents() {
			if (selectionEventSuspendCount > 0 && --selectionEventSuspendCount == 0) ViewSelectionChanged?.Invoke(this, EventArgs.Empty);
		}

		internal void OnViewSelectionChanged() {
			if (selectionEventSuspendCount == 0) ViewSelectionChanged?.Invoke(this, EventArgs.Empty);
		}

		private void OnDocumentTextChanged(object sender, TextSnapshotChangedEventArgs e) {
			((EditorView)ActiveView).OnDocumentTextChanged(e);
			DocumentTextChanged?.Invoke(this, new EditorSnapshotChangedEventArgs(e));
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
			base.OnPropertyChanged(e);
			if (e.Property == FontSizeProperty || e.Property == FontFamilyProperty || e.Property == BackgroundProperty || e.Property == ForegroundProperty)
				RenderingCache?.Invalidate();
		}
	}
}
