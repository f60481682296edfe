using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.TextFormatting {

  /// <summary>
  /// Represents a sequenced spacer run.
  /// </summary>
  internal class SequencedSpacerRun : ISequencedRun, ITextRangeProvider {

    /// <summary>
    /// Initializes a new instance of the <see cref="SequencedSpacerRun"/> class.
    /// </summary>
    /// <param name="offset">The offset.</param>
    /// <param name="tagRange">The tag range.</param>
    public SequencedSpacerRun(int offset, TagSnapshotRange<IIntraTextSpacerTag> tagRange) {
      // A spacer occupies only a single offset in the intermediate text, so its range is built
      // from the offset alone rather than from a start and an end.
      this.TextRange = new TextRange(offset);
      this.IntraTextSpacerTagRange = tagRange;
    }

    /// <summary>
    /// Gets a value indicating whether the sequenced run has a background.
    /// </summary>
    /// <returns><c>true</c> if the sequenced run has a background; otherwise, <c>false</c>.</returns>
    public bool HasBackground {
      get {
        return false;
      }
    }

    /// <summary>
    /// Gets a value indicating whether the sequenced run has a border.
    /// </summary>
    /// <returns><c>true</c> if the sequenced run has a border; otherwise, <c>false</c>.</returns>
    public bool HasBorder {
      get {
        return false;
      }
    }

    /// <summary>
    /// Gets the <see cref="IIntraTextSpacerTag"/> tag range for this sequenced run.
    /// </summary>
    /// <value>An <see cref="IIntraTextSpacerTag"/> tag range instance.</value>
    public TagSnapshotRange<IIntraTextSpacerTag> IntraTextSpacerTagRange { get; private set; }

    /// <summary>
    /// Gets whether the run is collapsed.
    /// </summary>
    /// <value><c>true</c> if the run is collapsed; otherwise, <c>false</c>.</value>
    public bool IsCollapsed {
      get {
        return false;
      }
    }
    
    /// <summary>
    /// Returns a value indicating if this sequenced run can be combined with the specified run if they both have background and border.
    /// </summary>
    /// <param name="otherSequencedRun">The other <see cref="ISequencedRun"/> being considered for combination with this one.</param>
    /// <returns><c>true</c> if the runs can be combined; otherwise <c>false</c>.</returns>
    public bool CanCombineByBackgroundAndBorder(ISequencedRun otherSequencedRun) {
      // Always false, so a spacer never takes part in joining background and border regions.
      return false;
    }

    /// <summary>
    /// Merges the style for this and sequenced runs.
    /// </summary>
    /// <param name="style">An <see cref="IHighlightingStyle"/> to merge.</param>
    /// <exception cref="System.NotSupportedException"></exception>
    public void Merge(IHighlightingStyle style) {
      // Spacer runs carry no style, so any attempt to merge one in throws; callers must skip these
      // runs before merging styles.
      throw new NotSupportedException();
    }

    /// <summary>
    /// Sequences this run with a specified run if they are adjacent and can be combined.
    /// </summary>
    /// <param name="otherSequencedRun">The other <see cref="ISequencedRun"/> being considered for combination with this one.</param>
    /// <returns><c>true</c> if the runs were combined; otherwise <c>false</c>.</returns>
    public bool CombineIfAdjacent(ISequencedRun otherSequencedRun) {
      // Always false, so a spacer always stays a separate run in the sequence.
      return false;
    }

    /// <summary>
    /// Gets or sets the source text range.
    /// </summary>
    /// <value>An <see cref="TextRange"/> representing the source run.</value>
    public TextRange SourceTextRange {
      get {
        // Spacer runs have no source text, so this always reports TextRange.Deleted, and the
        // setter discards any value it is given.
        return TextRange.Deleted;
      }
      set {
      }
    }

    /// <summary>
    /// Splits the sequenced run at a specific offset.
    /// </summary>
    /// <param name="offset">The offset to split at.</param>
    /// <returns>The second half of the split <see cref="ISequencedRun"/>.</returns>
    /// <exception cref="System.NotSupportedException"></exception>
    public ISequencedRun Split(int offset) {
      // A spacer cannot be split; callers must not split a run at an offset that lands inside one.
      throw new NotSupportedException();
    }

    /// <summary>
    /// Gets the style for the sequenced run.
    /// </summary>
    /// <value>An <see cref="IHighlightingStyle"/> instance.</value>
    public IHighlightingStyle Style {
      get {
        // Null means there is no style, so readers of Style must handle null for this run type.
        return null;
      }
    }

    /// <summary>
    /// Gets the text decorations.
    /// </summary>
    /// <value>A <see cref="System.Windows.TextDecorationCollection"/>.</value>
    public System.Windows.TextDecorationCollection TextDecorations {
      get {
        return null;
      }
    }

    /// <summary>
    /// Gets the text range indicating where this sequenced run is in the intermediate text.
    /// </summary>
    /// <value>An <see cref="TextRange"/> instance.</value>
    public TextRange TextRange { get; set; }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents this instance.
    /// </summary>
    /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
    public override string ToString() {
      return "SequencedSpacerRun[" + this.TextRange + "]";
    }

  }

  /// <summary>
  /// Represents a sequenced collapsed run.
  /// </summary>
  internal class SequencedCollapsedRun : ISequencedRun, ITextRangeProvider {

    /// <summary>
    /// Initializes a new instance of the <see cref="SequencedCollapsedRun"/> class.
    /// </summary>
    /// <param name="textRange">A <see cref="TextRange">TextRange</see> representing the text range of the sequenced run.</param>
    /// <param name="tagRange">The tag range.</param>
    public SequencedCollapsedRun(TextRange textRange, TagSnapshotRange<IIntraTextSpacerTag> tagRange) {
      // The range is stored as given and is not checked against the tag range.
      this.TextRange = textRange;
      this.IntraTextSpacerTagRange = tagRange;
    }

    /// <summary>
    /// Gets a value indicating whether the sequenced run has a background.
    /// </summary>
    /// <returns><c>true</c> if the sequenced run has a background; otherwise, <c>false</c>.</returns>
    public bool HasBackground {
      get {
        return false;
      }
    }

    /// <summary>
    /// Gets a value indicating whether the sequenced run has a border.
    /// </summary>
    /// <returns><c>true</c> if the sequenced run has a border; otherwise, <c>false</c>.</returns>
    public bool HasBorder {
      get {
        return false;
      }
    }

    /// <summary>
    /// Gets the <see cref="IIntraTextSpacerTag"/> tag range for this sequenced run.
    /// </summary>
    /// <value>An <see cref="IIntraTextSpacerTag"/> tag range instance.</value>
    public TagSnapshotRange<IIntraTextSpacerTag> IntraTextSpacerTagRange { get; private set; }

    /// <summary>
    /// Gets whether the run is collapsed.
    /// </summary>
    /// <value><c>true</c> if the run is collapsed; otherwise, <c>false</c>.</value>
    public bool IsCollapsed {
      get {
        // This is the only difference in behavior from SequencedSpacerRun; every other member
        // returns the same constant or throws the same exception.
        return true;
      }
    }

    /// <summary>
    /// Returns a value indicating if this sequenced run can be combined with the specified run if they both have background and border.
    /// </summary>
    /// <param name="otherSequencedRun">The other <see cref="ISequencedRun"/> being considered for combination with this one.</param>
    /// <returns><c>true</c> if the runs can be combined; otherwise <c>false</c>.</returns>
    public bool CanCombineByBackgroundAndBorder(ISequencedRun otherSequencedRun) {
      // Always false, so a collapsed run never joins a neighbouring background or border region.
      return false;
    }

    /// <summary>
    /// Merges the style for this and sequenced runs.
    /// </summary>
    /// <param name="style">An <see cref="IHighlightingStyle"/> to merge.</param>
    /// <exception cref="System.NotSupportedException"></exception>
    public void Merge(IHighlightingStyle style) {
      // Collapsed runs carry no style, so any attempt to merge one in throws; callers must skip
      // these runs before merging styles.
      throw new NotSupportedException();
    }

    /// <summary>
    /// Sequences this run with a specified run if they are adjacent and can be combined.
    /// </summary>
    /// <param name="otherSequencedRun">The other <see cref="ISequencedRun"/> being considered for combination with this one.</param>
    /// <returns><c>true</c> if the runs were combined; otherwise <c>false</c>.</returns>
    public bool CombineIfAdjacent(ISequencedRun otherSequencedRun) {
      // Always false, so a collapsed run always stays separate from its neighbours.
      return false;
    }

    /// <summary>
    /// Gets or sets the source text range.
    /// </summary>
    /// <value>An <see cref="TextRange"/> representing the source run.</value>
    public TextRange SourceTextRange {
      get {
        // Collapsed runs report TextRange.Deleted as their source range no matter what is
        // assigned, so code mapping back to source text must not rely on this value.
        return TextRange.Deleted;
      }
      set {
      }
    }

    /// <summary>
    /// Splits the sequenced run at a specific offset.
    /// </summary>
    /// <param name="offset">The offset to split at.</param>
    /// <returns>The second half of the split <see cref="ISequencedRun"/>.</returns>
    /// <exception cref="System.NotSupportedException"></exception>
    public ISequencedRun Split(int offset) {
      // A collapsed run is treated as a single unit and cannot be split; splitting at an offset
      // inside it throws.
      throw new NotSupportedException();
    }

    /// <summary>
    /// Gets the style for the sequenced run.
    /// </summary>
    /// <value>An <see cref="IHighlightingStyle"/> instance.</value>
    public IHighlightingStyle Style {
      get {
        // Null means there is no style, so readers of Style must handle null for this run type.
        return null;
      }
    }

    /// <summary>
    /// Gets the text decorations.
    /// </summary>
    /// <value>A <see cref="System.Windows.TextDecorationCollection"/>.</value>
    public System.Windows.TextDecorationCollection TextDecorations {
      get {
        return null;
      }
    }

    /// <summary>
    /// Gets the text range indicating where this sequenced run is in the intermediate text.
    /// </summary>
    /// <value>An <see cref="TextRange"/> instance.</value>
    public TextRange TextRange { get; set; }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents this instance.
    /// </summary>
    /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
    public override string ToString() {
      return "SequencedCollapsedRun[" + this.TextRange + "]";
    }

  }

  /// <summary>
  /// Represents a collection of sequenced runs.
  /// </summary>
  internal class SequencedRunCollection : Implementation.SearchableTextRangeProviderCollection<ISequencedRun> {

    private List<ISequencedRun> backgroundAndBorderRuns;

    /// <summary>
    /// Adds a run with a background and border.
    /// </summary>
    /// <param name="snapshotRange">A <see cref="TextSnapshotRange"/> indicating the run's snapshot range.</param>
    /// <param name="style">The style being added.</param>
    public void AddBackgroundAndBorderRun(TextSnapshotRange snapshotRange, IHighlightingStyle style) {
      // The list is created lazily on the first add, so a collection that never receives a
      // background or border run holds no list at all.
      if (this.backgroundAndBorderRuns == null)
        this.backgroundAndBorderRuns = new List<ISequencedRun>();

      // Create a run, composing both the source and intermediate range for the run
      var run = new SequencedStyleRun((TextRange) snapshotRange, (TextRange) snapshotRange, style);
      
      // If the last run can be combined, combine it
      var lastRun = this.backgroundAndBorderRuns.LastOrDefault();
      // Only the most recently added run is checked, so runs merge only when added in a row; a
      // matching run added after a different one starts a new entry. When merging, the last run's
      // range is widened from its own start to the new run's end, and the new run is discarded.
      if ((lastRun != null) && lastRun.CanCombineByBackgroundAndBorder(run))
        lastRun.TextRange = new TextRange(lastRun.TextRange.StartOffset, snapshotRange.EndOffset);
      else
        this.backgroundAndBorderRuns.Add(run);
    }

    /// <summary>
    /// Gets an enumerable list of the background and border runs.
    /// </summary>
    /// <value>An <see cref="IEnumerable{ISequencedRun}"/> instance.</value>
    public IEnumerable<ISequencedRun> BackgroundAndBorderRuns {
      get {
        // Returns null until AddBackgroundAndBorderRun has been called at least once, so callers
        // must check for null before enumerating.
        return this.backgroundAndBorderRuns;
      }
    }

  }

}
