/*
 * Shows a string in a templated text block and, when highlighting is on, marks every occurrence of
 * a search string with its own brushes and a bold italic font. A change to the text, search
 * string, case option, highlight flag or either highlight brush calls one static callback, which
 * rebuilds the text block's content. The block is the template part named PART_TEXT; it is looked
 * up on first use and cached. Searching runs on a copy that may be upper-cased, while the shown
 * pieces are cut from the original text at the same positions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Pelnolia.Controls
{
    public class CVPHighlightableTextControl : Control
    {
        private const string HighlightableTextControlStyle = "PELNOLIA_HighlightableTextControlStyle";
        private TextBlock _displayTextBlock;

        public CVPHighlightableTextControl()
        {
            // Uses the shared style resource when the application defines it; otherwise the
            // control keeps its default style.
            var style = Application.Current.TryFindResource(HighlightableTextControlStyle);

            if (style != null)
            {
                Style = (Style)style;
            }
        }

        #region Dependency Properties

        /// <summary>
        /// No change callback is set here, so changing this alignment never rebuilds the text.
        /// </summary>
        public static readonly DependencyProperty HorizontalContentAlignmentProperty = DependencyProperty.Register(
                        "HorizontalContentAlignment",
                        typeof(HorizontalAlignment),
                        typeof(CVPHighlightableTextControl),
                        new UIPropertyMetadata(HorizontalAlignment.Left));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
                        "Text",
                        typeof(string),
                        typeof(CVPHighlightableTextControl),
                        new UIPropertyMetadata(string.Empty, UpdateControlCallBack));

        public static readonly DependencyProperty HighlightBackgroundProperty = DependencyProperty.Register(
                        "HighlightBackground",
                        typeof(Brush),
                        typeof(CVPHighlightableTextControl),
                        new UIPropertyMetadata(Brushes.Yellow, UpdateControlCallBack));

        public static readonly DependencyProperty HighlightForegroundProperty = DependencyProperty.Register(
                        "HighlightForeground",
                        typeof(Brush),
                        typeof(CVPHighlightableTextControl),
                        new UIPropertyMetadata(Brushes.Black, UpdateControlCallBack));

        public static readonly DependencyProperty IsMatchCaseProperty = DependencyProperty.Register(
                        "IsMatchCase",
                        typeof(bool),
                        typeof(CVPHighlightableTextControl),
                        new UIPropertyMetadata(true, UpdateControlCallBack));

        public static readonly DependencyProperty IsHighlightProperty = DependencyProperty.Register(
                        "IsHighlight",
                        typeof(bool),
                        typeof(CVPHighlightableTextControl),
                        new UIPropertyMetadata(false, UpdateControlCallBack));

        public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register(
                        "SearchText",
                        typeof(string),
                        typeof(CVPHighlightableTextControl),
                        new UIPropertyMetadata(string.Empty, UpdateControlCallBack));
        #endregion

        #region Properties
        public HorizontalAlignment HorizontalContentAlignment
        {
            get => (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty);
            set => SetValue(HorizontalContentAlignmentProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Brush HighlightBackground
        {
            get => (Brush)GetValue(HighlightBackgroundProperty);
            set => SetValue(HighlightBackgroundProperty, value);
        }

        public Brush HighlightForeground
        {
            get => (Brush)GetValue(HighlightForegroundProperty);
            set => SetValue(HighlightForegroundProperty, value);
        }

        public bool IsMatchCase
        {
            get => (bool)GetValue(IsMatchCaseProperty);
            set => SetValue(IsMatchCaseProperty, value);
        }

        public bool IsHighlight
        {
            get => (bool)GetValue(IsHighlightProperty);
            set => SetValue(IsHighlightProperty, value);
        }

        public string SearchText
        {
            get => (string)GetValue(SearchTextProperty);
            set => SetValue(SearchTextProperty, value);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Every property change comes here, so each change rebuilds the whole content from
        /// scratch.
        /// </summary>
        private static void UpdateControlCallBack(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is CVPHighlightableTextControl ctrl)
            {
                ctrl.SetText();
            }
        }

        /// <summary>
        /// Does nothing until a template is set and its PART_TEXT element is a TextBlock. The
        /// lookup is cached only once it succeeds, so a failed lookup is tried again on the next
        /// change.
        /// </summary>
        private void SetText()
        {
            if (Template != null)
            {
                if (_displayTextBlock == null)
                {
                    _displayTextBlock = Template.FindName("PART_TEXT", this) as TextBlock;
                }

                if (_displayTextBlock != null)
                {
                    // Empty or null Text clears the text block and returns.
                    if (string.IsNullOrEmpty(Text))
                    {
                        _displayTextBlock.Text = string.Empty;
                        return;
                    }

                    // Setting Text on the block replaces any runs left from an earlier highlighted
                    // build.
                    if (!IsHighlight)
                    {
                        _displayTextBlock.Text = Text;
                        return;
                    }

                    // Clears the runs from the last build so the new runs are not appended after
                    // them.
                    _displayTextBlock.Inlines.Clear();

                    // When case is ignored, both strings are upper-cased and then compared
                    // ordinally. A null search string stays null and ends the loop before it
                    // starts.
                    string searchText = IsMatchCase ? SearchText : SearchText?.ToUpper();
                    string text = IsMatchCase ? Text : Text.ToUpper();
                    // Keeps the original casing for display. Each piece is cut from actualText at
                    // the index found in text, so the two strings are trimmed in step.
                    string actualText = Text;

                    // Each pass adds the plain text before a match and then the match itself. It
                    // then drops both from the front of the two strings. Example: Text "Hello
                    // hello", SearchText "LL", case ignored: pass one adds "He" and "ll", pass two
                    // adds "o he" and "ll", and "o" is left for the end run. An empty search
                    // string skips the loop, so the whole text becomes one plain run.
                    while (!string.IsNullOrEmpty(searchText) && text.IndexOf(searchText, StringComparison.Ordinal) >= 0)
                    {
                        int index = text.IndexOf(searchText, StringComparison.Ordinal);

                        var startRun = GenerateRun(actualText.Substring(0, index), false);
                        if (startRun != null)
                        {
                            _displayTextBlock.Inlines.Add(startRun);
                        }

                        var highlightRun = GenerateRun(actualText.Substring(index, searchText.Length), true);
                        if (highlightRun != null)
                        {
                            _displayTextBlock.Inlines.Add(highlightRun);
                        }

                        // Moving past the whole match means matches never overlap: "aaa" searched
                        // for "aa" highlights only the first two letters.
                        text = text.Substring(index + searchText.Length);
                        actualText = actualText.Substring(index + searchText.Length);
                    }

                    // Adds whatever is left after the last match, or the whole text when nothing
                    // matched.
                    var endRun = GenerateRun(actualText, false);
                    if (endRun != null)
                    {
                        _displayTextBlock.Inlines.Add(endRun);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for empty pieces, so a match at the start or end adds no empty run. Plain
        /// runs copy the control's Background and Foreground as they are at build time. Changing
        /// those two properties is not watched, so existing runs keep the old brushes.
        /// </summary>
        private Run GenerateRun(string searchedString, bool isHighlight)
        {
            if (!string.IsNullOrEmpty(searchedString))
            {
                return new Run(searchedString)
                {
                    Background = isHighlight ? HighlightBackground : Background,
                    Foreground = isHighlight ? HighlightForeground : Foreground,
                    FontStyle = isHighlight ? FontStyles.Italic : FontStyles.Normal,
                    FontWeight = isHighlight ? FontWeights.Bold : FontWeights.Normal
                };
            }

            return null;
        }
        #endregion
    }
}
