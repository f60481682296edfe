/*
 * Edits an unsigned number as either decimal or "0x"-prefixed hex text and keeps it between
 * MinValue and MaxValue. Typed text is committed to Text on Enter or focus loss. OnPropertyChanged
 * then parses it, clamps it, reformats it into _text, stores Value and raises Number and
 * ValueChanged notifications. Setting Value, HexMode or ButtonNames goes the other way: Value is
 * clamped, Text is rewritten and the Dec/Hex toggle buttons are updated. RightAligned chooses
 * which of the two button pairs is visible. SetMaxValueNoTrigger lets a single MaxValue change
 * skip that reparse.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EcViewControls
{
    public partial class HexEditTextBox : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        private static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(HexEditTextBox));
        private static readonly DependencyProperty HexModeProperty = DependencyProperty.Register("HexMode", typeof(bool), typeof(HexEditTextBox));
        private static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(ulong), typeof(HexEditTextBox));
        private static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(ulong), typeof(HexEditTextBox));
        private static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(ulong), typeof(HexEditTextBox));
        private static readonly DependencyProperty RightAlignedProperty = DependencyProperty.Register("RightAligned", typeof(bool), typeof(HexEditTextBox));
        private static readonly DependencyProperty ButtonNamesProperty = DependencyProperty.Register("ButtonNames", typeof(string), typeof(HexEditTextBox));

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public event EventHandler ValueChanged;

        string _text = "";
        /// <summary>
        /// Set only by SetMaxValueNoTrigger, so that the next MaxValue change returns early from
        /// OnPropertyChanged; the early return clears it again.
        /// </summary>
        bool _skipNextMaxValueChanged = false;

        public HexEditTextBox()
        {
            InitializeComponent();
            // Assigning MaxValue runs the Text branch of OnPropertyChanged. With Text still null,
            // value stays 0 and _text becomes "0", so Number has a displayable string from the
            // start.
            MinValue = 0;
            MaxValue = uint.MaxValue;
            // Pointing the inner controls at this control lets their bindings resolve to Number
            // and the other properties here.
            this.TextNumber.DataContext = this;
            this.ModeButtonLeftDec.DataContext = this;
            this.ModeButtonLeftHex.DataContext = this;
            this.ModeButtonRightDec.DataContext = this;
            this.ModeButtonRightHex.DataContext = this;
            this.LostFocus += HexEditTextBoxLostFocus;
        }

        void NotifyPropertyChanged(string info)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }

        void NotifyValueChanged()
        {
            if(ValueChanged != null)
            {
                ValueChanged(this, new EventArgs());
            }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool HexMode
        {
            get { return (bool)GetValue(HexModeProperty); }
            set { SetValue(HexModeProperty, value); }
        }

        public ulong Value
        {
            get { return (ulong)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public ulong MinValue
        {
            get { return (ulong)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public ulong MaxValue
        {
            get { return (ulong)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public bool RightAligned
        {
            get { return (bool)GetValue(RightAlignedProperty); }
            set { SetValue(RightAlignedProperty, value); }
        }

        public string ButtonNames
        {
            get { return (string)GetValue(ButtonNamesProperty); }
            set { SetValue(ButtonNamesProperty, value); }
        }

        /// <summary>
        /// Returns the formatted display string. Its setter goes through Text, so the value is
        /// reparsed and may come back clamped or reformatted in _text.
        /// </summary>
        public string Number
        {
            get { return _text; }
            set
            {
                _text = value;
                this.SetValue(TextProperty, _text);
                NotifyPropertyChanged("Number");
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            DependencyProperty prop = e.Property;
            base.OnPropertyChanged(e);
            // Text, MinValue and MaxValue changes all reparse the text, so a narrowed range
            // re-clamps the current number.
            if (prop == TextProperty || prop == MaxValueProperty || prop == MinValueProperty)
            {
                if (_skipNextMaxValueChanged && prop == MaxValueProperty)
                {
                    _skipNextMaxValueChanged = false;
                    return;
                }
                _text = Text;

                string newText;
                UInt64 value = 0;

                if (!string.IsNullOrEmpty(_text))
                {
                    newText = _text;

                    // The prefix decides the mode. Changing HexMode here re-enters this method
                    // through the HexMode branch before parsing continues.
                    HexMode = newText.StartsWith("0x");
                    // ConvertNum returns 0 for unparsable text, so input like "abc" becomes
                    // MinValue. With MaxValue 255, "300" is clamped to 255.
                    value = ConvertNum(newText);

                    if (value < MinValue)
                        value = MinValue;
                    if (value > MaxValue)
                        value = MaxValue;
                }

                // Format the value to be what we want it to be
                if (HexMode)
                {
                    // Hex digit width follows the range. MaxValue 255 gives "0xFF", 65535 gives 4
                    // digits and uint.MaxValue or more gives 8 digits.
                    int size = 2;

                    if (MaxValue >= uint.MaxValue)
                        size = 8;
                    else if (MaxValue >= ushort.MaxValue)
                        size = 4;

                    newText = string.Format("0x{0:X" + size + "}", value);
                }
                else
                {
                    newText = string.Format("{0}", value);
                }

                // If this changes Value, the Value branch runs before _text is updated below.
                Value = value;
                _text = newText;
                NotifyPropertyChanged("Number");
                NotifyValueChanged();
            }
            else if (prop == ValueProperty || prop == HexModeProperty || prop == ButtonNamesProperty)
            {
                // Writing a clamped Value re-enters this method with an in-range value, and that
                // call does the formatting. Returning here avoids formatting twice.
                if (Value < MinValue)
                {
                    Value = MinValue;
                    return;
                }
                else if (Value > MaxValue)
                {
                    Value = MaxValue;
                    return;
                }
                
                string newText;
                if (HexMode)
                    newText = string.Format("0x{0:X4}", Value);
                else
                    newText = string.Format("{0}", Value);
                
                NotifyPropertyChanged("Number");

                // Do not set if it's the same
                if (Text == null || !newText.Equals(Text))
                {
                    Text = newText;
                    NotifyPropertyChanged("Number");
                }

                string[] buttons = new String[2];

                buttons[0] = "Dec";
                buttons[1] = "Hex";

                // ButtonNames must be exactly two labels separated by ';', for example "Dec;Hex".
                // Any other count keeps the defaults.
                if (ButtonNames != null)
                {
                    if (ButtonNames.Split(';').Length == 2)
                    {
                        buttons = ButtonNames.Split(';');
                    }
                }

                // When RightAligned is set, the left-hand pair is the visible one, so only that
                // pair's state and labels are updated.
                var buttonLeft = RightAligned ? ModeButtonLeftDec : ModeButtonRightDec;
                buttonLeft.IsChecked = !HexMode;
                buttonLeft.Content = buttons[0];

                var buttonRight = RightAligned ? ModeButtonLeftHex : ModeButtonRightHex;
                buttonRight.IsChecked = HexMode;
                buttonRight.Content = buttons[1];
            }
            else if (prop == RightAlignedProperty)
            {
                // Moves the text to the right edge and shows the left-hand buttons, or moves it to
                // the left edge and shows the right-hand ones.
                TextNumber.TextAlignment = RightAligned ? TextAlignment.Right : TextAlignment.Left;
                TextNumber.HorizontalContentAlignment = RightAligned ? System.Windows.HorizontalAlignment.Right : System.Windows.HorizontalAlignment.Left;
                ModeButtonLeftDec.Visibility = RightAligned ? Visibility.Visible : Visibility.Collapsed;
                ModeButtonLeftHex.Visibility = RightAligned ? Visibility.Visible : Visibility.Collapsed;
                ModeButtonRightDec.Visibility = RightAligned ? Visibility.Collapsed : Visibility.Visible;
                ModeButtonRightHex.Visibility = RightAligned ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public override string ToString()
        {
            return string.Format("{0}", Number);
        }

        /// <summary>
        /// Text is committed only on focus loss or Enter, not on each keystroke, so partial input
        /// is never clamped while the user types.
        /// </summary>
        private void HexEditTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            this.Text = this.TextNumber.Text;
            NotifyPropertyChanged("Text");
        }

        private void TextNumberKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.Text = this.TextNumber.Text;
                NotifyPropertyChanged("Text");
            }
        }

        /// <summary>
        /// A "0x" prefix selects hex parsing, otherwise plain decimal. For example, "0x1F" gives 31
        /// and "42" gives 42. Null, malformed or overflowing input gives 0. Replace strips every
        /// "0x" occurrence, not just the prefix.
        /// </summary>
        static UInt64 ConvertNum(string num)
        {
            if(num == null)
                return 0;

            UInt64 val;
            if(num.StartsWith("0x"))
            {
                if (UInt64.TryParse(num.Replace("0x", ""), System.Globalization.NumberStyles.AllowHexSpecifier, null, out val))
                    return val;
            }
            else
            {
                if (UInt64.TryParse(num, out val))
                    return val;
            }

            return 0;
        }

        private void ModeButtonClick(object sender, RoutedEventArgs e)
        {
            // Toggling rather than reading the sender means either button flips the mode. The
            // HexMode change then rewrites Text and the button states.
            HexMode = !HexMode;
        }
        /// <summary>
        /// Changes MaxValue without reparsing Text or raising ValueChanged.
        /// </summary>
        public void SetMaxValueNoTrigger(ulong value)
        {
            // WPF raises no property change when the value is equal, so setting the flag here
            // would leave it armed and swallow a later, real MaxValue change.
            if (MaxValue == value)
                return;

            _skipNextMaxValueChanged = true;
            MaxValue = value;
        }
    }
}
