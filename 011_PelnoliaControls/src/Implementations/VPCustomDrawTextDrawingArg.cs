using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace Pelnolia.Controls.Implementations
{
    /// <summary>
    /// Argumentklasse für das VPGridCustomCellDrawingEvent
    /// </summary>
    public class VPCustomDrawTextDrawingArg
    {
        #region Properties

        public DrawingContext Context { get; private set; }

        public Brush Background { get; set; }

        public FormattedText Text { get; private set; }

        public int RowIndex { get; private set; }

        public int ColumnIndex { get; private set; }
        /// <summary>
        /// ColumnCount and IsEmptyLine are set by neither constructor and default to 0 and false.
        /// </summary>
        public int ColumnCount { get; set; }

        public TextAlignment TextAlignment { get; private set; }

        public double TextMarginLeft { get; private set; }

        public double TextMarginRight { get; private set; }

        public bool IsAbsolutePosition { get; private set; }

        public bool IsEmptyLine { get; set; }

        public double YPosition { get; private set; }

        #endregion

        /// <summary>
        /// Konstruktor für Zeilen- und Spaltenpositionen
        /// </summary>
        /// <param name="context">DrawingContext der ausgebenden CustomControls</param>
        /// <param name="text">der auszugebende Text als FormattedText. Unbedingt alle Properties des FormattedTexts setzen.</param>
        /// <param name="row">Wert der Zeilenposition (ZeroBased)</param>
        /// <param name="col">Wert der Spaltenposition (ZeroBased)</param>
        /// <param name="alignment">Text-Ausrichtung</param>
        public VPCustomDrawTextDrawingArg(DrawingContext context, FormattedText text, int row = 0, int col = 0,
            TextAlignment alignment = TextAlignment.Justify, double textMarginLeft = 0, double textMarginRight = 0)
        {
            // Transparent is the default when a handler sets no background.
            Background = Brushes.Transparent;
            Context = context;
            Text = text;
            RowIndex = row;
            ColumnIndex = col;
            TextAlignment = alignment;
            // RowIndex and ColumnIndex apply here, and YPosition stays 0.
            IsAbsolutePosition = false;
            TextMarginLeft = textMarginLeft;
            TextMarginRight = textMarginRight;
        }

        /// <summary>
        /// Konstruktor für absolute Positionswerte
        /// </summary>
        /// <param name="context">DrawingContext der ausgebenden CustomControls</param>
        /// <param name="text">der auszugebende Text als FormattedText. Unbedingt alle Properties des FormattedTexts setzen.</param>
        /// <param name="col">Wert der Spaltenposition (ZeroBased)</param>
        /// <param name="yPos">absoluter Wert der Bildschirmposition</param>
        /// <param name="alignment">Text-Ausrichtung</param>
        public VPCustomDrawTextDrawingArg(DrawingContext context, FormattedText text, int col, double yPos,
            TextAlignment alignment = TextAlignment.Justify, double textMarginLeft = 0, double textMarginRight = 0)
        {
            Background = Brushes.Transparent;
            Context = context;
            Text = text;
            YPosition = yPos;
            ColumnIndex = col;
            TextAlignment = alignment;
            // YPosition replaces the row. RowIndex stays 0.
            IsAbsolutePosition = true;
            TextMarginLeft = textMarginLeft;
            TextMarginRight = textMarginRight;
        }
    }
}
