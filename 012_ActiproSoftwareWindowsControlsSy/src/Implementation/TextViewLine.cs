namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Tagging;
    using ActiproSoftware.Text.Undo;
    using ActiproSoftware.Windows.Controls.SyntaxEditor.TextFormatting;

    /// <summary>
    /// Represents a line of view text.
    /// </summary>
    internal abstract class TextViewLine : ITextViewLine
    {
        private Rect? bounds;
        private TextViewLineChange change;
        private int? displayLineNumber;
        /// <summary>
        /// An empty position marks the end position as not yet computed, so EndPosition recomputes
        /// it on first read after a reset.
        /// </summary>
        private TextPosition endPosition = TextPosition.Empty;
        /// <summary>
        /// int.MaxValue marks the first non-whitespace index as not yet computed; any smaller value
        /// is a cached result that ResetCachedData clears by restoring int.MaxValue.
        /// </summary>
        private int firstNonWhitespaceCharacterIndex = int.MaxValue;
        private int? indentAmount;
        private bool? isPureWhitespace;
        private TextViewLineLayout layout;
        private TextPosition startPosition = TextPosition.Empty;
        private double translationY;
        private ITextView view;

        /// <summary>
        /// Initializes a new instance of the <see cref="TextViewLine"/> class.
        /// </summary>
        /// <param name="view">The <see cref="ITextView"/> that owns this <see cref="TextViewLine"/>.</param>
        /// <param name="layout">The <see cref="TextViewLineLayout"/> that contains the line data.</param>
        public TextViewLine(ITextView view, TextViewLineLayout layout)
        {
            this.view = view;
            this.layout = layout;
        }

        /// <summary>
        /// Ensures the first non-whitespace column is properly calculated.
        /// </summary>
        private void EnsureFirstNonWhitespaceCharacterIndexValid()
        {
            // A cached index is always below int.MaxValue, so the scan below runs only once per
            // reset.
            if (firstNonWhitespaceCharacterIndex < int.MaxValue)
                return;

            ITextSnapshotReader textReader = view.CurrentSnapshot.GetReader(this.StartOffset);
            int endOffset = this.EndOffset;
            // The scan stops at the line's end offset or at the snapshot end, whichever comes
            // first, so a line at the end of the document never reads past the text.
            while ((!textReader.IsAtSnapshotEnd) && (textReader.Offset < endOffset))
            {
                switch (textReader.ReadCharacter())
                {
                    // Only tabs and spaces count as leading whitespace; every other character ends
                    // the scan.
                    case '\t': break;
                    case ' ': break;
                    // Shrinking endOffset to the offset of the character just read ends the loop
                    // on the next check and leaves endOffset pointing at the first non-whitespace
                    // character.
                    default: endOffset = textReader.Offset - 1; break;
                }
            }

            // On a line of only tabs and spaces, endOffset stays at the line end, so the cached
            // index equals CharacterCount, which IsPureWhitespace relies on.
            this.firstNonWhitespaceCharacterIndex = this.OffsetToCharacterIndex(endOffset);
        }

        /// <summary>
        /// Gets the underlying layout for this <see cref="TextViewLine"/>.
        /// </summary>
        internal TextViewLineLayout Layout
        {
            get { return this.layout; }
        }

        /// <summary>
        /// Resets cached data.
        /// </summary>
        private void ResetCachedData()
        {
            // Every lazily computed field is reset here, so each one is recomputed from the layout
            // and the current snapshot on its next read.
            bounds = null;
            displayLineNumber = null;
            endPosition = TextPosition.Empty;
            firstNonWhitespaceCharacterIndex = int.MaxValue;
            indentAmount = null;
            isPureWhitespace = null;
            startPosition = TextPosition.Empty;
        }

        /// <summary>
        /// Gets the core <see cref="ITextView"/> that this <see cref="TextViewLine"/> is associated with.
        /// </summary>
        internal ITextView ViewCore
        {
            get { return this.view; }
        }

        #region ITextViewLine Members

        /// <summary>
        /// Gets the distance from the top of the line to the baseline.
        /// </summary>
        public double Baseline
        {
            get { return this.layout.Baseline; }
        }

        /// <summary>
        /// Gets the bottom margin of the line.
        /// </summary>
        public double BottomMargin
        {
            get { return this.layout.BottomMargin; }
        }

        /// <summary>
        /// Gets a value that indicates the bounds of the text.
        /// </summary>
        /// <remarks>The bounds does not include either the left or right margins.</remarks>
        public Rect Bounds
        {
            get
            {
                if (!bounds.HasValue)
                    bounds = layout.GetBounds();
                return bounds.Value;
            }
        }

        /// <summary>
        /// Gets whether and how the line has been changed since the last document update.
        /// </summary>
        public TextViewLineChange Change
        {
            get
            {
                return this.change;
            }

            internal set
            {
                // Any change other than None invalidates every cached value, because offsets,
                // positions and bounds may no longer match the layout.
                this.change = value;
                if (this.change != TextViewLineChange.None)
                {
                    this.ResetCachedData();
                }
            }
        }

        /// <summary>
        /// Gets the character count for the view line.
        /// </summary>
        public int CharacterCount
        {
            // The hard line break is counted in the layout's character range but not in the line's
            // characters; for example, a range of length 6 ending in a break gives 5.
            get { return this.Layout.TextSourceCharacterRange.Length - (this.HasHardLineBreak ? 1 : 0); }
        }

        /// <summary>
        /// Converts the specified character index to an offset.
        /// </summary>
        /// <param name="characterIndex">A character index.</param>
        /// <returns>An offset.</returns>
        public int CharacterIndexToOffset(int characterIndex)
        {
            // The index is clamped to 0 through CharacterCount, so an index past the end maps to
            // the line's end offset rather than into the next line.
            characterIndex = Math.Max(0, Math.Min(this.CharacterCount, characterIndex));
            return this.Layout.TextSourceCharacterIndexToOffset(this.Layout.TextSourceCharacterRange.Min + characterIndex);
        }

        /// <summary>
        /// Converts the specified character index to a position.
        /// </summary>
        /// <param name="characterIndex">A character index.</param>
        /// <returns>A position.</returns>
        public TextPosition CharacterIndexToPosition(int characterIndex)
        {
            TextPosition endPosition = this.EndPosition;
            // A positive remainder means the index lies in virtual space past the line end; for
            // example, index 12 on an 8-character line is 4 characters beyond the end position.
            int additionalAmount = characterIndex - this.CharacterCount;
            if (additionalAmount <= 0)
            {
                int offset = this.CharacterIndexToOffset(characterIndex);
                return view.OffsetToPosition(offset);
            }
            else
            {
                // Virtual-space positions have no offset, so they are built from the end
                // position's line and character.
                return new TextPosition(endPosition.Line, endPosition.Character + additionalAmount);
            }
        }

        /// <summary>
        /// Gets the current line number.
        /// </summary>
        public int DisplayLineNumber
        {
            get
            {
                if (!this.displayLineNumber.HasValue)
                {
                    // Hidden characters at the line start are skipped so that the number reflects
                    // the first character actually shown.
                    int offset = this.StartOffset + this.Layout.HiddenLineStartCharacterCount;
                    // Positions have zero-based lines, so 1 is added to give a one-based display
                    // number.
                    this.displayLineNumber = view.OffsetToPosition(offset).Line + 1;
                }
                return this.displayLineNumber.Value;
            }
        }

        /// <summary>
        /// Gets the ending position of the line.
        /// </summary>
        public TextPosition EndPosition
        {
            get
            {
                if (this.endPosition.IsEmpty)
                    this.endPosition = this.view.OffsetToPosition(this.EndOffset);
                return this.endPosition;
            }
        }

        /// <summary>
        /// Gets the ending offset of the line.
        /// </summary>
        public int EndOffset
        {
            // Like CharacterCount, the end offset excludes a hard line break, so it lies just
            // before the terminator.
            get { return this.Layout.EndOffset - (this.HasHardLineBreak ? 1 : 0); }
        }

        /// <summary>
        /// Gets the ending offset, including any line terminator, of the line.
        /// </summary>
        public int EndOffsetIncludingLineTerminator
        {
            // The layout's end offset is reduced by one only when it extends one past the snapshot
            // length, which keeps the range inside the document on the last line.
            get { return this.Layout.EndOffset - (this.Layout.EndOffset - 1 == this.view.CurrentSnapshot.Length ? 1 : 0); }
        }

        /// <summary>
        /// Gets the position of the first non-whitespace character in the line.
        /// </summary>
        public int FirstNonWhitespaceCharacterIndex
        {
            get
            {
                EnsureFirstNonWhitespaceCharacterIndexValid();
                return this.firstNonWhitespaceCharacterIndex;
            }
        }

        /// <summary>
        /// Gets the offset of the first non-whitespace character in the line.
        /// </summary>
        public int FirstNonWhitespaceOffset
        {
            get { return this.CharacterIndexToOffset(this.FirstNonWhitespaceCharacterIndex); }
        }

        /// <summary>
        /// Retrieves the bounds of the character at the specified offset.
        /// </summary>
        /// <param name="offset">An offset.</param>
        /// <returns>A <see cref="TextBounds"/> that indicates the bounds of the character at the specified offset.</returns>
        public TextBounds GetCharacterBounds(int offset)
        {
            TextBounds result = Layout.GetCharacterBounds(view, offset, 0);
            // A hidden line still reports X bounds, but its Y is flagged invalid so that callers
            // do not use a vertical location the line does not occupy.
            if (this.Visibility == TextViewLineVisibility.Hidden)
                result.IsYValid = false;
            return result;
        }

        /// <summary>
        /// Retrieves the bounds of the character at the specified position.
        /// </summary>
        /// <param name="position">A position.</param>
        /// <returns>A <see cref="TextBounds"/> that indicates the bounds of the character at the specified position.</returns>
        public TextBounds GetCharacterBounds(TextPosition position)
        {
            TextPosition endPosition = this.EndPosition;
            // A position past the line end carries its virtual-space distance to the layout, since
            // PositionToOffset can only return an offset within the text.
            int additionalAmount = position > endPosition ? position.Character - endPosition.Character : 0;
            int offset = this.view.PositionToOffset(position);
            TextBounds result = Layout.GetCharacterBounds(view, offset, additionalAmount);
            if (this.Visibility == TextViewLineVisibility.Hidden)
                result.IsYValid = false;
            return result;
        }

        /// <summary>
        /// Gets the column of the character at the specified offset.
        /// </summary>
        /// <param name="offset">An offset.</param>
        /// <returns>The column of the character at the specified offset.</returns>
        public int GetCharacterColumn(int offset)
        {
            // The column is the X coordinate divided by the width of a space, rounded to the
            // nearest whole number; for example, X 35 with a 7-wide space gives column 5. Math.Max
            // stops a division by zero when the space width is below 1.
            return (int)Math.Round(this.GetCharacterBounds(offset).X / Math.Max(1, this.view.SyntaxEditor.RenderingCache[this.view].DefaultTextRunProperties.SpaceSize.Width));
        }

        /// <summary>
        /// Gets the column of the character at the specified position.
        /// </summary>
        /// <param name="position">A position.</param>
        /// <returns>The column of the character at the specified position.</returns>
        public int GetCharacterColumn(TextPosition position)
        {
            int result = this.GetCharacterColumn(this.view.PositionToOffset(position));
            // For positions in virtual space, the characters beyond the end are added to the
            // column of the end offset.
            if (position > this.EndPosition)
                result += position.Character - this.EndPosition.Character;
            return result;
        }

        /// <summary>
        /// Gets the <see cref="IIntraLineSpacerTag"/> tags that are defined line.
        /// </summary>
        /// <typeparam name="TTag">The generic type that must implement <see cref="IIntraLineSpacerTag"/>.</typeparam>
        /// <returns>Returns an enumerated list of every <see cref="IIntraLineSpacerTag"/> that is defined in the line.</returns>
        /// <remarks>Note that if a tag covers more than one line in a multi-line <see cref="ITextViewLine"/>, that tag will be returned more than once, for each line in the <see cref="ITextViewLine"/> that the tag covers.</remarks>
        public IEnumerable<TagSnapshotRange<TTag>> GetIntraLineSpacerTags<TTag>() where TTag : IIntraLineSpacerTag
        {
            // This is a lazy iterator, so the layout is queried only when the caller enumerates
            // the result.
            foreach (TagSnapshotRange<TTag> tag in this.layout.GetIntraLineSpacerTags<TTag>())
                yield return tag;
        }

        /// <summary>
        /// Retrieves the bounds of the intra-text spacer with the specified tag key.
        /// </summary>
        /// <param name="tagKey">The key used to locate the <see cref="IIntraTextSpacerTag"/>.</param>
        public TextBounds GetIntraTextSpacerBounds(object tagKey)
        {
            if (tagKey == null)
                throw new ArgumentNullException("tagKey");
            return this.layout.GetIntraTextSpacerBounds(tagKey);
        }

        /// <summary>
        /// Retrieves an <see cref="IIntraTextSpacerTag"/> and its range of text that covers a the specified character index.
        /// </summary>
        /// <param name="characterIndex">The character index.</param>
        public TagSnapshotRange<IIntraTextSpacerTag> GetIntraTextSpacerTag(int characterIndex)
        {
            // The line-relative index is shifted into the layout's text-source index space by
            // adding the range minimum; the index is not clamped here.
            return this.Layout.GetIntraTextSpacerTag(this.Layout.TextSourceCharacterRange.Min + characterIndex);
        }

        /// <summary>
        /// Gets the <see cref="IIntraTextSpacerTag"/> tags that are defined in the line.
        /// </summary>
        /// <typeparam name="TTag">The generic type that must implement <see cref="IIntraTextSpacerTag"/>.</typeparam>
        /// <returns>Returns an enumerated list of every <see cref="IIntraTextSpacerTag"/> that is defined in the line.</returns>
        /// <remarks>Note that if a tag covers more than one line in a multi-line <see cref="ITextViewLine"/>, that tag will be returned more than once, for each line in the <see cref="ITextViewLine"/> that the tag covers.</remarks>
        public IEnumerable<TagSnapshotRange<TTag>> GetIntraTextSpacerTags<TTag>() where TTag : IIntraTextSpacerTag
        {
            foreach (TagSnapshotRange<TTag> tag in this.layout.GetIntraTextSpacerTags<TTag>())
                yield return tag;
        }

        /// <summary>
        /// Retrieves the bounds of the character at the specified offsets.
        /// </summary>
        /// <param name="textRange">The text range.</param>
        /// <returns>A list of <see cref="TextBounds"/> objects that indicate the bounds of the glyphs representing the specified range of text.</returns>
        public IList<TextBounds> GetTextBounds(TextRange textRange)
        {
            // An empty range at the very end of the snapshot passes one trailing virtual
            // character, so a caret at the end of the document still gets bounds to draw.
            IList<TextBounds> result = Layout.GetTextBounds(view, textRange, 0, (textRange.IsZeroLength) && (textRange.StartOffset == this.view.CurrentSnapshot.Length) ? 1 : 0);
            if (this.Visibility == TextViewLineVisibility.Hidden)
            {
                // TextBounds is updated through a copy that is written back into the list, which
                // is needed if TextBounds is a value type.
                for (int i = 0; i < result.Count; i++)
                {
                    TextBounds bounds = result[i];
                    bounds.IsYValid = false;
                    result[i] = bounds;
                }
            }
            return result;
        }

        /// <summary>
        /// Retrieves the bounds of the character at the specified positions.
        /// </summary>
        /// <param name="positionRange">The position range.</param>
        /// <returns>A list of <see cref="TextBounds"/> objects that indicate the bounds of the glyphs representing the specified range of text.</returns>
        public IList<TextBounds> GetTextBounds(TextPositionRange positionRange)
        {
            int startCharacterIndex = this.PositionToCharacterIndex(positionRange.StartPosition);
            int endCharacterIndex = this.PositionToCharacterIndex(positionRange.EndPosition);
            int charCount = this.CharacterCount;
            int startOffset = this.CharacterIndexToOffset(startCharacterIndex);
            int endOffset = this.CharacterIndexToOffset(endCharacterIndex);
            // Only the parts of the range that lie beyond CharacterCount are passed as
            // virtual-space amounts; the offsets themselves are clamped to the line.
            IList<TextBounds> result = Layout.GetTextBounds(view, new TextRange(startOffset, endOffset), Math.Max(0, startCharacterIndex - charCount), Math.Max(0, endCharacterIndex - charCount));
            if (this.Visibility == TextViewLineVisibility.Hidden)
            {
                for (int i = 0; i < result.Count; i++)
                {
                    TextBounds bounds = result[i];
                    bounds.IsYValid = false;
                    result[i] = bounds;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets whether or not the line has a line break.
        /// </summary>
        public bool HasHardLineBreak
        {
            get { return this.Layout.HasHardLineBreak; }
        }

        /// <summary>
        /// Gets the indent amount for the view line.
        /// </summary>
        public int IndentAmount
        {
            get
            {
                if (!this.indentAmount.HasValue)
                {
                    // The indent is measured as a visual column rather than a character count, so
                    // tabs count by their rendered width.
                    int offset = this.CharacterIndexToOffset(this.FirstNonWhitespaceCharacterIndex);
                    this.indentAmount = this.GetCharacterColumn(offset);
                }
                return this.indentAmount.Value;
            }
        }

        /// <summary>
        /// Gets whether this <see cref="TextViewLine"/> is the first line in the document.
        /// </summary>
        public bool IsFirstLine
        {
            get { return this.StartOffset == 0; }
        }

        /// <summary>
        /// Gets whether this <see cref="TextViewLine"/> is the last line in the document.
        /// </summary>
        public bool IsLastLine
        {
            // This compares against the end offset without its line break, so only a line that
            // ends at the snapshot length counts as the last line.
            get { return this.EndOffset == this.view.CurrentSnapshot.Length; }
        }

        /// <summary>
        /// Gets whether the line consists purely of white space characters.
        /// </summary>
        public bool IsPureWhitespace
        {
            get
            {
                if (!this.isPureWhitespace.HasValue)
                    this.isPureWhitespace = (this.FirstNonWhitespaceCharacterIndex >= this.CharacterCount);
                return this.isPureWhitespace.Value;
            }
        }

        /// <summary>
        /// Converts the specified offset to a character index.
        /// </summary>
        /// <param name="offset">An offset.</param>
        /// <returns>A character index.</returns>
        public int OffsetToCharacterIndex(int offset)
        {
            // The offset is clamped to the layout's full range, including any line break, before
            // it is converted.
            offset = Math.Max(this.Layout.StartOffset, Math.Min(this.Layout.EndOffset, offset));
            return this.Layout.OffsetToTextSourceCharacterIndex(offset) - this.Layout.TextSourceCharacterRange.Min;
        }

        /// <summary>
        /// Gets the <see cref="TextPositionRange"/> of the line.
        /// </summary>
        public TextPositionRange PositionRange
        {
            get { return new TextPositionRange(this.StartPosition, this.EndPosition); }
        }

        /// <summary>
        /// Converts the specified position to a character index.
        /// </summary>
        /// <param name="position">A position.</param>
        /// <returns>A character index.</returns>
        public int PositionToCharacterIndex(TextPosition position)
        {
            TextPosition endPosition = this.EndPosition;
            // Positions past the end keep their virtual-space distance, so the returned index can
            // exceed CharacterCount.
            int additionalAmount = position > endPosition ? position.Character - endPosition.Character : 0;
            int offset = this.view.PositionToOffset(position);
            return this.OffsetToCharacterIndex(offset) + additionalAmount;
        }

        /// <summary>
        /// Gets the <see cref="SavePointChangeType"/> enumeration value for this <see cref="ITextViewLine"/>, indicating the save point change state.
        /// </summary>
        /// <returns>The <see cref="SavePointChangeType"/> enumeration value.</returns>
        public SavePointChangeType SavePointChangeType
        {
            // The range spans the start and end document lines, which can differ when a layout
            // covers several lines.
            get { return view.SyntaxEditor.Document.UndoHistory.GetChangeTypeForLineRange(this.StartPosition.Line, this.EndPosition.Line); }
        }

        /// <summary>
        /// Gets a value that indicates the size of the text.
        /// </summary>
        /// <remarks>The size does not include either margins.</remarks>
        public Size Size
        {
            get { return this.layout.Size; }
        }

        /// <summary>
        /// Gets the <see cref="TextSnapshotRange"/> of the line.
        /// </summary>
        public TextSnapshotRange SnapshotRange
        {
            get { return new TextSnapshotRange(view.CurrentSnapshot, this.TextRange); }
        }

        /// <summary>
        /// Gets the snapshot range, including any line terminator, of the line.
        /// </summary>
        public TextSnapshotRange SnapshotRangeIncludingLineTerminator
        {
            get { return new TextSnapshotRange(view.CurrentSnapshot, this.TextRangeIncludingLineTerminator); }
        }

        /// <summary>
        /// Gets the starting position of the line.
        /// </summary>
        public TextPosition StartPosition
        {
            get
            {
                if (this.startPosition.IsEmpty)
                    this.startPosition = this.view.OffsetToPosition(this.StartOffset);
                return this.startPosition;
            }
        }

        /// <summary>
        /// Gets the starting offset of the line.
        /// </summary>
        public int StartOffset
        {
            get { return this.Layout.StartOffset; }
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <remarks>The return value of this property does not include any line terminator characters.</remarks>
        public string Text
        {
            get { return this.view.CurrentSnapshot.GetSubstring(this.TextRange); }
            // Setting the text replaces only the range without the terminator, so the line break
            // is kept.
            set { view.SyntaxEditor.Document.ReplaceText(TextChangeTypes.TextReplacement, this.TextRange, value); }
        }

        /// <summary>
        /// Gets the text range of the line.
        /// </summary>
        public TextRange TextRange
        {
            get { return new TextRange(this.StartOffset, this.EndOffset); }
        }

        /// <summary>
        /// Gets the text range, including any line terminator, of the line.
        /// </summary>
        public TextRange TextRangeIncludingLineTerminator
        {
            get { return new TextRange(this.StartOffset, this.EndOffsetIncludingLineTerminator); }
        }

        /// <summary>
        /// Gets the top margin of the line.
        /// </summary>
        public double TopMargin
        {
            get { return this.layout.TopMargin; }
        }

        /// <summary>
        /// Gets the string representation of the current instance.
        /// </summary>
        /// <returns>The string representation of the current instance.</returns>
        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, "PrinterViewLine[{0}]", this.TextRange);
        }

        /// <summary>
        /// Gets a value that indicates the line visibility.
        /// </summary>
        public abstract TextViewLineVisibility Visibility { get;}

        #endregion

        #region ITextViewLinePart Members

        /// <summary>
        /// Gets the Y-translation required to move the line up or down when the rendering engine provides
        /// view lines in a logical order that differs from a visual order.
        /// </summary>
        /// <remarks>Internal as this translation is handled for external consumers.</remarks>
        public double TranslationY
        {
            get { return this.translationY; }

            internal set { this.translationY = value; }
        }

        #endregion

        #region ITextViewLineExtended Members

        /// <summary>
        /// Gets the word wrap index.
        /// </summary>
        public int WordWrapIndex
        {
            get { return this.Layout.WordWrapIndex; }
        }

        #endregion
    }
}
