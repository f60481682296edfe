using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Compatibility;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using Pelnolia.Controls.SyntaxEditor.Products;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments.Implementation {
	/// <summary>
	/// Acts as the base class for decoration-based customized adornment managers.
	/// </summary>
	/// <typeparam name="TView">The type of <see cref="ITextView"/> this adornment manager works with.</typeparam>
	/// <typeparam name="TTag">The type of <see cref="ITag"/> used by the underlying tagger.</typeparam>
	public abstract class DecorationAdornmentManagerBase<TView, TTag> : AdornmentManagerBase<TView> where TView : ITextView where TTag : ITag {
		
		/// <summary>
		/// Created in the constructor and owned by this manager; OnClosed unhooks it and then
		/// disposes it.
		/// </summary>
		private ITagAggregator<TTag> tagAggregator;

		/// <summary>
		/// Adds a new adornment.
		/// </summary>
		/// <param name="viewLine">The <see cref="ITextViewLine"/> containing the adornment.</param>
		/// <param name="tagRange">The tagged text range.</param>
		/// <param name="bounds">The <see cref="TextBounds"/> of the adornment.</param>
		protected abstract void AddAdornment(ITextViewLine viewLine, TagSnapshotRange<TTag> tagRange, TextBounds bounds);
		
		/// <summary>
		/// Initializes a new instance of the <see cref="DecorationAdornmentManagerBase{TView, TTag}"/> class.
		/// </summary>
		/// <param name="view">The <see cref="ITextView"/> with which this manager is associated.</param>
		/// <param name="layerDefinition">The <see cref="AdornmentLayerDefinition"/> of the adornment layer whose adornments are provided by this manager.</param>
		protected DecorationAdornmentManagerBase(TView view, AdornmentLayerDefinition layerDefinition) : this(view, layerDefinition, true) {
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="DecorationAdornmentManagerBase{TView, TTag}"/> class.
		/// </summary>
		/// <param name="view">The <see cref="ITextView"/> with which this manager is associated.</param>
		/// <param name="layerDefinition">The <see cref="AdornmentLayerDefinition"/> of the adornment layer whose adornments are provided by this manager.</param>
		/// <param name="isForLanguage">Whether the adornment manager is for language support.</param>
		protected DecorationAdornmentManagerBase(TView view, AdornmentLayerDefinition layerDefinition, bool isForLanguage) : base(view, layerDefinition, isForLanguage) {
			// Hook the tag aggregator's TagsChanged event
			this.tagAggregator = view.CreateTagAggregator<TTag>();
			// Unhooked in OnClosed; a handler left attached would keep the manager alive and
			// updating after it closes.
			this.tagAggregator.TagsChanged += this.OnTagAggregatorTagsChanged;
			
			// Hook the view's TextAreaLayout event
			view.TextAreaLayout += this.OnViewTextAreaLayout;
		}
	
		/// <summary>
		/// Adds visual adornments to the specified view line.
		/// </summary>
		/// <param name="viewLine">The <see cref="ITextViewLine"/> for which to add visual adornments.</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="This code is thoroughly tested and works properly.")]
		private void AddAdornmentsToViewLine(ITextViewLine viewLine) {
			// Iterate through all tags on this view line
			IEnumerable<TagSnapshotRange<TTag>> tagRanges = this.tagAggregator.GetTags(viewLine.SnapshotRangeIncludingLineTerminator);
			// A tag range can produce several adornments: one per TextBounds piece, and more when
			// collapsed regions split it.
			if (tagRanges != null) {
				foreach (TagSnapshotRange<TTag> tagRange in tagRanges) {
					// Get the intersection of the view line and tag ranges
					TextRange textRange = TextRange.Intersect(viewLine.TextRangeIncludingLineTerminator, tagRange.SnapshotRange.TextRange);
					// A zero-length intersection is handled separately below, because only the
					// end-of-document case draws anything.
					if (!textRange.IsZeroLength) {
						// Break out each collapsed range from the text range
						if ((this.View != null) && (this.View.CollapsedRegionManager != null)) {
							// The loop relies on the normalized collection being in ascending
							// order. That is why it can break once textRange ends before the next
							// collapsed range starts.
							NormalizedTextSnapshotRangeCollection collapsedRanges = this.View.CollapsedRegionManager.GetCollapsedRanges(tagRange.SnapshotRange);
							if (collapsedRanges != null) {
								foreach (TextSnapshotRange collapsedRange in collapsedRanges) {
									// The text starts before this collapsed range. Example: text
									// 10-30 with collapsed 20-25 draws 10-20 now and continues
									// with 25-30. With collapsed 20-40 the text is cut to 10-20
									// and nothing is drawn yet.
									if (textRange.StartOffset < collapsedRange.StartOffset) {
										if (textRange.EndOffset <= collapsedRange.StartOffset) break;
										if (textRange.EndOffset <= collapsedRange.EndOffset) textRange = new TextRange(Math.Min(collapsedRange.StartOffset, textRange.StartOffset), collapsedRange.StartOffset);
										else {
											// textRange can hold only one piece, so the visible
											// part in front of the collapsed range must be drawn
											// here before textRange moves past it.
											TextRange collapsedRange1 = new TextRange(Math.Min(collapsedRange.StartOffset, textRange.StartOffset), collapsedRange.StartOffset);
											if (!collapsedRange1.IsDeleted && !collapsedRange1.IsZeroLength) {
												IList<TextBounds> textBounds = viewLine.GetTextBounds(collapsedRange1);
												if (textBounds != null) {
													foreach (TextBounds bounds in textBounds) {
														this.AddAdornment(viewLine, tagRange, bounds);
													}
												}
											}
											// textRange ends after the collapsed range here, so
											// this keeps the remainder from the collapsed end to
											// the original end.
											textRange = new TextRange(collapsedRange.EndOffset, Math.Max(collapsedRange.EndOffset, textRange.EndOffset));
										}
									}
									else if (textRange.StartOffset < collapsedRange.EndOffset) {
										// The text lies wholly inside a collapsed range, so
										// nothing is drawn. Deleted marks it to be skipped below.
										if (textRange.EndOffset <= collapsedRange.EndOffset) {
											textRange = TextRange.Deleted;
											break;
										}
										// The text starts inside the collapsed range and runs past
										// it, so its start moves to the collapsed end.
										textRange = new TextRange(collapsedRange.EndOffset, Math.Max(collapsedRange.EndOffset, textRange.EndOffset));
									}
								}
							}
						}
						// Trimming may leave an empty or Deleted range; GetTextBounds is not asked
						// for those.
						if (!textRange.IsDeleted && !textRange.IsZeroLength) {
							IList<TextBounds> textBounds = viewLine.GetTextBounds(textRange);
							if (textBounds != null) {
								foreach (TextBounds bounds in textBounds) {
									this.AddAdornment(viewLine, tagRange, bounds);
								}
							}
						}
					}
					else if (!textRange.IsDeleted) {
						// Special case for empty lines that are in the range
						if (tagRange.SnapshotRange.StartOffset == viewLine.EndOffset) {
							// A zero-length tag sitting at the very end of the document, at this
							// line's end, still gets one adornment. Any other empty intersection
							// draws nothing.
							if (tagRange.SnapshotRange.StartOffset == tagRange.SnapshotRange.Snapshot.Length) {
								IList<TextBounds> textBounds = viewLine.GetTextBounds(textRange);
								if ((textBounds != null) && (textBounds.Count == 1)) {
									this.AddAdornment(viewLine, tagRange, textBounds[0]);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Occurs when a tags has changed.
		/// </summary>
		/// <param name="sender">The object triggering the event.</param>
		/// <param name="e">The event arguments.</param>
		private void OnTagAggregatorTagsChanged(object sender, TagsChangedEventArgs e) {
			// TagsChanged may be raised away from the editor's thread, so the update runs through
			// the SyntaxEditor before the layer is touched.
			CompatibilityHelper.CheckAccessAndBeginInvoke<object>(this.View.SyntaxEditor, (o) => {
				// Transform the range from the tagger's snapshot to the view's snapshot
				TextRange changedTextRange;
				// A range can be translated only within the same document. Otherwise every line of
				// the current snapshot is treated as changed.
				if (e.SnapshotRange.Snapshot.Document == this.View.CurrentSnapshot.Document)
					changedTextRange = e.SnapshotRange.TranslateTo(this.View.CurrentSnapshot, TextRangeTrackingModes.Default).TextRange;
				else changedTextRange = this.View.CurrentSnapshot.SnapshotRange;

				this.ProcessTagsChanged(changedTextRange);
			}, null);
		}
		
		/// <summary>
		/// Occurs when the view layout has changed.
		/// </summary>
		/// <param name="sender">The object triggering the event.</param>
		/// <param name="e">The event arguments.</param>
		private void OnViewTextAreaLayout(object sender, TextViewTextAreaLayoutEventArgs e) {
			// New or re-laid-out lines get their adornments rebuilt from the tags.
			foreach (ITextViewLine viewLine in e.AddedOrUpdatedViewLines) {
				this.AddAdornmentsToViewLine(viewLine);
			}
			
			// Translated lines keep their adornments and move them vertically by the line's
			// TranslationY. Adding them again would duplicate them.
			foreach (ITextViewLine viewLine in e.TranslatedViewLines) {
				IList<IAdornment> squiggleAdornments = this.AdornmentLayer.FindAdornments(viewLine);
				foreach (IAdornment squiggleAdornment in squiggleAdornments) {
					squiggleAdornment.Translate(0, viewLine.TranslationY);
				}
			}

			// Adornments of lines that left the view are dropped with them.
			foreach (ITextViewLine viewLine in e.RemovedViewLines)
				this.AdornmentLayer.RemoveAdornments(
					this.AdornmentLayer.FindAdornments(viewLine)
				);
		}

		/// <summary>
		/// Processes a change to the tagged ranges.
		/// </summary>
		/// <param name="changedTextRange">The <see cref="TextRange"/> of the changes.</param>
		private void ProcessTagsChanged(TextRange changedTextRange) {
			// Only visible lines are refreshed; other lines get adornments through
			// OnViewTextAreaLayout when laid out.
			foreach (ITextViewLine viewLine in this.View.VisibleViewLines) {
				if (!viewLine.TextRangeIncludingLineTerminator.OverlapsWith(changedTextRange)) {
					// A non-overlapping line is still refreshed when it is the last line and
					// touches the change. That covers an empty last line starting at the change
					// end, and a zero-length change at the last line's end. These match the
					// end-of-document case in AddAdornmentsToViewLine.
					if (((viewLine.StartOffset != changedTextRange.EndOffset) || !viewLine.TextRange.IsZeroLength || !viewLine.IsLastLine)
						&& ((viewLine.EndOffset != changedTextRange.StartOffset) || !changedTextRange.IsZeroLength || !viewLine.IsLastLine)
					) continue;
				}
				// Old adornments are removed first, so re-adding does not stack duplicates.
				this.AdornmentLayer.RemoveAdornments(this.AdornmentLayer.FindAdornments(viewLine));
				this.AddAdornmentsToViewLine(viewLine);
			}
		}

		/// <summary>
		/// Called when the manager is closed.
		/// </summary>
		protected override void OnClosed() {
			// Unhook the tagger
			this.tagAggregator.TagsChanged -= this.OnTagAggregatorTagsChanged;
			// Unhook the view layout event
			this.View.TextAreaLayout -= this.OnViewTextAreaLayout;
			// Dispose of the tag aggregator
			this.tagAggregator.Dispose();

			// The base is closed after the event handlers are detached, so no handler runs against
			// a closed layer.
			base.OnClosed();
		}
	}


	/// <summary>
	/// Acts as a squiggle adornment manager for a <see cref="TextView"/>.
	/// </summary>
	internal class SquiggleAdornmentManager : DecorationAdornmentManagerBase<ITextView, ISquiggleTag> {

		/// <summary>
		/// Initializes a new instance of the <see cref="SquiggleAdornmentManager"/> class.
		/// </summary>
		/// <param name="view">The <see cref="ITextView"/> with which this manager is associated.</param>
		private SquiggleAdornmentManager(ITextView view) : base(view, AdornmentLayerDefinitions.Squiggle, false) {
		}

		/// <summary>
		/// Creates a new squiggle path.
		/// </summary>
		/// <param name="width">The width of the path.</param>
		/// <param name="classificationType">The <see cref="IClassificationType"/> of the path.</param>
		/// <returns>The created path.</returns>
		private Path CreateSquigglePath(double width, IClassificationType classificationType) {
			// Create the squiggle path
			double[] squigglePattern = new double[] {1.5, 0, 1.5, 3};
			// The pattern gives y values for points 1.5 px apart: x=0→1.5, 1.5→0, 3→1.5, 4.5→3,
			// 6→1.5. The wave repeats every 6 px and spans y 0 to 3.
			PathFigure figure = new PathFigure() {
				StartPoint = new Point(0, squigglePattern[0])
			};
			double wave = 1.5;
			// Points stop before width; the clip below limits the drawing to width × 3.
			for (double x = 0; x < width; x += wave) {
				figure.Segments.Add(new LineSegment() {
					Point = new Point(x, squigglePattern[(int)((x / wave) % squigglePattern.Length)])
				});
			}
			PathGeometry geometry = new PathGeometry();
			geometry.Figures.Add(figure);

			// Create the path
			Path path = new Path();
			path.StrokeStartLineCap = PenLineCap.Flat;
			path.StrokeEndLineCap = PenLineCap.Flat;
			path.StrokeLineJoin = PenLineJoin.Round;
			path.StrokeMiterLimit = 10;
			path.StrokeThickness = 0.8;
			path.Data = geometry;
			// The 3 px clip height matches the wave's y range and the bounds.Bottom - 3 offset in
			// AddAdornment.
			path.Clip = new RectangleGeometry() {
				Rect = new Rect(0, 0, width, 3)
			};

			// Set the styling
			if (classificationType != null) {
				// Without a registry, a style or a style foreground, the stroke stays null and the
				// fallback below applies.
				if (this.View.HighlightingStyleRegistry != null) {
					IHighlightingStyle highlightingStyle = this.View.HighlightingStyleRegistry[classificationType];
					if (highlightingStyle != null) {
						path.Stroke = highlightingStyle.Foreground;
					}
				}
			}

			// Fallback if no classification type is defined
			if (path.Stroke == null) {
				// When printing, always use a gray squiggle
				if ((this.View is IPrinterView) && (this.View.SyntaxEditor != null) && (!this.View.SyntaxEditor.PrintSettings.IsSyntaxHighlightingEnabled)) path.Stroke = CompatibilityHelper.CreateSolidColorBrush(Color.FromArgb(255, 128, 128, 128));
				else path.Stroke = CompatibilityHelper.CreateSolidColorBrush(Colors.Red);
			}

			return path;
		}
	
		/// <summary>
		/// Adds a new squiggle adornment.
		/// </summary>
		/// <param name="viewLine">The <see cref="ITextViewLine"/> containing the adornment.</param>
		/// <param name="tagRange">The tagged text range.</param>
		/// <param name="bounds">The <see cref="TextBounds"/> of the adornment.</param>
		protected override void AddAdornment(ITextViewLine viewLine, TagSnapshotRange<ISquiggleTag> tagRange, TextBounds bounds) {
			// bounds is a struct and is not checked.
			if (viewLine == null) throw new ArgumentNullException("viewLine");
			if (tagRange == null) throw new ArgumentNullException("tagRange");

			UIElement visualElement = this.CreateSquigglePath(bounds.Width, tagRange.Tag.ClassificationType);
			// Left is rounded to a whole pixel. The wave's top is 3 px above the text bottom, so
			// it draws inside the bottom of the text bounds.
			Point location = new Point(Math.Round(bounds.Left), bounds.Bottom - 3);

			// ExclusiveExclusive keeps typing at the tag's edges from growing the tracked range.
			this.AdornmentLayer.AddAdornment(visualElement, location, viewLine, tagRange.SnapshotRange, TextRangeTrackingModes.ExclusiveExclusive);
		}
		
		/// <summary>
		/// Attaches a new <see cref="SquiggleAdornmentManager"/> to the specified <see cref="ITextView"/>.
		/// </summary>
		/// <param name="view">The <see cref="ITextView"/> to attach to.</param>
		/// <returns>The <see cref="SquiggleAdornmentManager"/> that was attached.</returns>
		public static SquiggleAdornmentManager AttachToView(ITextView view) {
			return new SquiggleAdornmentManager(view);
		}
	}
}
