namespace EcViewControls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using EcViewControls;
    using Infragistics.Windows.Editors;
    using XamComboEditor = Infragistics.Controls.Editors.XamComboEditor;
    using SelectionChangedEventArgs = Infragistics.Controls.Editors.SelectionChangedEventArgs;

    /// <summary>
    /// Interaction logic for EcTypeEditor.xaml
    /// </summary>
    public partial class EcTypeEditor : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the current value as text plus its kind name. The editors' bindings read it
        /// through VirtualValue.
        /// </summary>
        private EcTypeEditorItemValue _itemValue;

        #region constructors
        public EcTypeEditor()
        {
            this.InitializeComponent();

            // Each editor binds to this control, not to the host's DataContext, so VirtualValue
            // and EnumValues resolve here.
            numUlong.DataContext = this;
            numLong.DataContext = this;
            numDouble.DataContext = this;
            txtString.DataContext = this;
            txtByteArray.DataContext = this;
            cbEnum.DataContext = this;
            cbBool.DataContext = this;

            // The order matters: index 0 means true and index 1 means false, as in
            // EcTypeEditorItemValue.GetValue and CbBoolelectedItemChanged.
            BoolEnumValues = new List<string>() { "True", "False" };

            // Starts as an empty string value, so the text editor shows until Value is set.
            this.VirtualValue = new EcTypeEditorItemValue();
            PreviewKeyUp += EcTypeEditorPreviewKeyUp;
            GotKeyboardFocus += EcTypeEditorGotKeyboardFocus;
        }
        #endregion

        #region IPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
        #endregion

        #region public properties
        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        public string ValueString
        {
            get { return (string)GetValue(ValueStringProperty); }
            set { SetValue(ValueStringProperty, value); }
        }
        public string ValueType
        {
            get { return (string)GetValue(ValueTypeProperty); }
            set { SetValue(ValueTypeProperty, value); }
        }
        public IEnumerable EnumValues
        {
            get { return (IEnumerable)GetValue(EnumValuesProperty); }
            set { SetValue(EnumValuesProperty, value); }
        }
        public IEnumerable BoolEnumValues
        {
            get { return (IEnumerable)GetValue(BoolEnumValuesProperty); }
            set { SetValue(BoolEnumValuesProperty, value); }
        }
        public string ButtonNames
        {
            get { return (string)GetValue(ButtonNamesProperty); }
            set { SetValue(ButtonNamesProperty, value); }
        }
        public bool HasFocus
        {
            get { return (bool)GetValue(HasFocusProperty); }
            set { SetValue(HasFocusProperty, value); }
        }
        public ICommand ReturnCommand
        {
            get { return (ICommand)GetValue(ReturnCommandProperty); }
            set { SetValue(ReturnCommandProperty, value); }
        }
        /// <summary>
        /// The setter copies Value and Type into ValueString and ValueType. OnPropertyChanged then
        /// finds them equal and does not notify a second time.
        /// </summary>
        public EcTypeEditorItemValue VirtualValue
        {
            get { return _itemValue; }
            set
            {
                _itemValue = value;
                SetValue(ValueStringProperty, _itemValue.Value);
                SetValue(ValueTypeProperty, _itemValue.Type);
                NotifyPropertyChanged("VirtualValue");
            }
        }
        #endregion

        #region dependency properties
        // using a DependencyProperty as the backing store for Value.  This enables animation, styling, binding, etc...
        private static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(EcTypeEditor));

        // using a DependencyProperty as the backing store for ValueString.  This enables animation, styling, binding, etc...
        private static readonly DependencyProperty ValueStringProperty =
            DependencyProperty.Register("ValueString", typeof(string), typeof(EcTypeEditor));

        // using a DependencyProperty as the backing store for ValueType.  This enables animation, styling, binding, etc...
        private static readonly DependencyProperty ValueTypeProperty =
            DependencyProperty.Register("ValueType", typeof(string), typeof(EcTypeEditor));

        // using a DependencyProperty as the backing store for EnumValues.  This enables animation, styling, binding, etc...
        private static readonly DependencyProperty EnumValuesProperty =
            DependencyProperty.Register("EnumValues", typeof(IEnumerable), typeof(EcTypeEditor));

        private static readonly DependencyProperty BoolEnumValuesProperty =
            DependencyProperty.Register("BoolEnumValues", typeof(IEnumerable), typeof(EcTypeEditor));

        // using a DependencyProperty as the backing store for ButtonNames
        private static readonly DependencyProperty ButtonNamesProperty =
            DependencyProperty.Register("ButtonNames", typeof(string), typeof(EcTypeEditor));

        private static readonly DependencyProperty HasFocusProperty =
            DependencyProperty.Register("HasFocus", typeof(bool), typeof(EcTypeEditor));

        private static readonly DependencyProperty ReturnCommandProperty =
            DependencyProperty.Register("ReturnCommand", typeof(ICommand), typeof(EcTypeEditor));
        #endregion

        /// <summary>
        /// Keeps VirtualValue in step with two inputs: the string pair ValueString/ValueType and
        /// the typed Value. VirtualValue is changed in place, so "VirtualValue" is raised by hand
        /// to make every converter binding run again.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == ReturnCommandProperty)
                // set HasFocus to false when the command is assigned; the return key clears it
                // in EcTypeEditorPreviewKeyUp, so the "+value" box is shown instead of the editable one
                HasFocus = false;
            // we have two values for value and type
            // if updated, copy them into VirtualValue
            else if (e.Property == ValueStringProperty)
            {
                // The inequality check stops the echo coming back from the VirtualValue setter.
                if (VirtualValue.Value != ValueString)
                {
                    VirtualValue.Value = ValueString;
                    NotifyPropertyChanged("VirtualValue");
                    NotifyPropertyChanged("Visibility");
                }
            }
            else if (e.Property == ValueTypeProperty)
            {
                if (VirtualValue.Type != ValueType)
                {
                    VirtualValue.Type = ValueType;
                    NotifyPropertyChanged("VirtualValue");
                    NotifyPropertyChanged("Visibility");
                }
            }
            else if (e.Property == ValueProperty)
            {
                // All unsigned kinds share the hex editor. The cap keeps input within the boxed
                // type; for example, a byte allows at most 255.
                if (Value is byte || Value is ushort || Value is uint || Value is ulong)
                {
                    ulong maxValue = ulong.MaxValue;
                    if (Value is byte)
                        maxValue = byte.MaxValue;
                    else if (Value is ushort)
                        maxValue = ushort.MaxValue;
                    else if (Value is uint)
                        maxValue = uint.MaxValue;
                    numUlong.SetMaxValueNoTrigger(maxValue);

                    VirtualValue.Value = Value.ToString();
                    VirtualValue.Type = "ulong";
                    NotifyPropertyChanged("VirtualValue");
                    NotifyPropertyChanged("Visibility");
                }
                else if (Value is sbyte || Value is short || Value is int || Value is long)
                {
                    VirtualValue.Value = Value.ToString();
                    // A signed value is shown as a list index when EnumValues is set. For example,
                    // Value 2 selects the third entry.
                    VirtualValue.Type = EnumValues != null ? "enumvalue" : "long";
                    NotifyPropertyChanged("VirtualValue");
                    NotifyPropertyChanged("Visibility");
                }
                else if (Value is float || Value is double)
                {
                    // Float and double share one editor, and the original kind is kept when the
                    // value is written back.
                    VirtualValue.Value = Value.ToString();
                    VirtualValue.Type = "double";
                    NotifyPropertyChanged("VirtualValue");
                    NotifyPropertyChanged("Visibility");
                }
                else if (Value is bool)
                {
                    VirtualValue.Value = Value.ToString();
                    VirtualValue.Type = "bool";
                    NotifyPropertyChanged("VirtualValue");
                    NotifyPropertyChanged("Visibility");
                }
                else if (Value is byte[])
                {
                    // Shown as spaced hex pairs; for example, {0x0A, 0xFF} becomes "0A FF".
                    string str = EcTypeEditorHelper.ConvertByteArrayToString((byte[])Value);
                    // I don't definitely want to change the Value to Type condition for the two if I update the value, 
                    // becase the string and byte[] used the same routine with textbox changing event. 
                    VirtualValue.Value = str;
                    VirtualValue.Type = "bytearray";
                    NotifyPropertyChanged("VirtualValue");
                    NotifyPropertyChanged("Visibility");
                }
                else
                {
                    // Any other value shows as text with NUL characters removed. Null shows as an
                    // empty string.
                    VirtualValue.Value = Value != null ? Value.ToString().Replace("\0", string.Empty) : "";
                    VirtualValue.Type = "string";
                    NotifyPropertyChanged("VirtualValue");
                    NotifyPropertyChanged("Visibility");
                }
            }
        }

        public override string ToString()
        {
            if (_itemValue == null)
                return "";
            // For example, "12 (ulong)".
            return string.Format("{0} ({1})", _itemValue.Value, _itemValue.Type);
        }

        private void EcTypeEditorPreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // The command always gets a null parameter.
                if (ReturnCommand != null && ReturnCommand.CanExecute(null))
                    ReturnCommand.Execute(null);
                HasFocus = false;
                NotifyPropertyChanged("HasFocus");
            }
        }

        private void EcTypeEditorGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            HasFocus = true;
            // HasFocus is a dependency property; the extra notification is for
            // INotifyPropertyChanged listeners.
            NotifyPropertyChanged("HasFocus");
        }

        /// <summary>
        /// Hidden editors still get binding updates: when the kind differs, the item type converter
        /// gives them null, which changes their text. The kind check keeps those updates out of
        /// Value. Parsing uses the current Value's type, so the stored kind stays the same, and
        /// text outside that type's range is dropped.
        /// </summary>
        private void NumUlongValueChanged(object sender, EventArgs e)
        {
            // a bit weird case... if the control's ItemValue has been updated, it will trigger this value changed event... (is it a bug?) 
            // anyway in this case, just return the method...
            if (VirtualValue != null && VirtualValue.Type != null && !VirtualValue.Type.Equals("ulong"))
                return;

            string newValueStr = ((HexEditTextBox)sender).Value.ToString();

            if (string.IsNullOrEmpty(newValueStr))
                return;

            // Skips the echo when the editor shows the value that was just set.
            if (Value != null && newValueStr.Equals(Value.ToString()))
                return;

            if (Value is byte)
            {
                byte nv;
                if (byte.TryParse(newValueStr, out nv))
                    SetValue(ValueProperty, nv);
            }
            else if (Value is ushort)
            {
                ushort nv;
                if (ushort.TryParse(newValueStr, out nv))
                    SetValue(ValueProperty, nv);
            }
            else if (Value is uint)
            {
                uint nv;
                if (uint.TryParse(newValueStr, out nv))
                    SetValue(ValueProperty, nv);
            }
            else if (Value is ulong)
            {
                ulong nv;
                if (ulong.TryParse(newValueStr, out nv))
                    SetValue(ValueProperty, nv);
            }
        }

        /// <summary>
        /// Same pattern as the unsigned case: the text is parsed as the current signed type, and
        /// empty or unchanged text is ignored.
        /// </summary>
        private void NumLongTextChanged(object sender, RoutedPropertyChangedEventArgs<string> e)
        {
            // a bit weird case... if the control's ItemValue has been updated, it will trigger this value changed event... (is it a bug?) 
            // anyway in this case, just return the method...
            if (VirtualValue != null && VirtualValue.Type != null && !VirtualValue.Type.Equals("long"))
                return;

            string newValueStr = ((XamNumericEditor)sender).Text;

            if (string.IsNullOrEmpty(newValueStr))
                return;

            if (Value != null && newValueStr.Equals(Value.ToString()))
                return;

            if (Value is sbyte)
            {
                sbyte nv;
                if (sbyte.TryParse(newValueStr, out nv))
                    SetValue(ValueProperty, nv);
            }
            else if (Value is short)
            {
                short nv;
                if (short.TryParse(newValueStr, out nv))
                    SetValue(ValueProperty, nv);
            }
            else if (Value is int)
            {
                int nv;
                if (int.TryParse(newValueStr, out nv))
                    SetValue(ValueProperty, nv);
            }
            else if (Value is long)
            {
                long nv;
                if (long.TryParse(newValueStr, out nv))
                    SetValue(ValueProperty, nv);
            }
        }

        private void NumDoubleTextChanged(object sender, RoutedPropertyChangedEventArgs<string> e)
        {
            // a bit weird case... if the control's ItemValue has been updated, it will trigger this value changed event... (is it a bug?) 
            // anyway in this case, just return the method...
            if (VirtualValue != null && VirtualValue.Type != null && !VirtualValue.Type.Equals("double"))
                return;

            string newValueStr = ((XamNumericEditor)sender).Text;

            if (string.IsNullOrEmpty(newValueStr))
                return;

            // Compares against six decimal places. For example, 1.5 is shown as "1.500000" and
            // counts as unchanged.
            if (Value != null && newValueStr.Equals(String.Format("{0:f6}", Value)))
                return;

            if (Value is float)
            {
                float nv;
                if (float.TryParse(newValueStr, out nv))
                    SetValue(ValueProperty, nv);
            }
            else if (Value is double)
            {
                double nv;
                if (double.TryParse(newValueStr, out nv))
                    SetValue(ValueProperty, nv);
            }
        }

        private void TxtStringTextChanged(object sender, RoutedPropertyChangedEventArgs<string> e)
        {
            // a bit weird case... if the control's ItemValue has been updated, it will trigger this value changed event... (is it a bug?) 
            // anyway in this case, just return the method...
            if (VirtualValue != null && VirtualValue.Type != null && !VirtualValue.Type.Equals("string"))
                return;

            string newValueStr = ((XamTextEditor)sender).Text;
            // Empty text is always written, so clearing the box stores an empty string.
            if (!string.IsNullOrEmpty(newValueStr) && Value != null && newValueStr.Equals(Value.ToString()))
                return;

            SetValue(ValueProperty, newValueStr);
        }

        private void TxtByteArrayTextChanged(object sender, RoutedPropertyChangedEventArgs<string> e)
        {
            // a bit weird case... if the control's ItemValue has been updated, it will trigger this value changed event... (is it a bug?) 
            // anyway in this case, just return the method...
            if (VirtualValue != null && VirtualValue.Type != null && !VirtualValue.Type.Equals("bytearray"))
                return;

            string newValueStr = ((XamTextEditor)sender).Text;

            // Empty text is ignored, so the array cannot be cleared from the box.
            if (newValueStr.Length == 0)
                return;

            byte[] newByteArr = EcTypeEditorHelper.ConvertStringToByteArray(newValueStr);

            if (newByteArr == null)
                // The ConvertStringToByteArray() failed.
                return;

            // Only edits that keep the current length are accepted. With no current array, any
            // length is accepted.
            byte[] curByteArr = Value as byte[];
            if (EcTypeEditorHelper.ByteArrayEqual(newByteArr, curByteArr))
                return;

            // Ignore input whose length differs from the current array.
            if (curByteArr != null && newByteArr.Length != curByteArr.Length)
                return;

            SetValue(ValueProperty, newByteArr);
        }

        private void CbEnumSelectedItemChanged(object sender, SelectionChangedEventArgs e)
        {
            // a bit weird case... if the control's ItemValue has been updated, it will trigger this value changed event... (is it a bug?) 
            // anyway in this case, just return the method...
            if (VirtualValue != null && VirtualValue.Type != null && !VirtualValue.Type.Equals("enumvalue"))
                return;

            // When nothing is selected, raising VirtualValue makes the binding apply the stored
            // index again.
            if (((XamComboEditor)sender).SelectedIndex == -1)
            {
                NotifyPropertyChanged("VirtualValue");
                return;
            }

            // Nothing is written while Value is null. The new value is always stored as an int
            // index, whatever kind Value had.
            if (Value != null)
            {
                if (Value is int && (int)Value == ((XamComboEditor)sender).SelectedIndex)
                    return;
                if (Value is byte && (byte)Value == ((XamComboEditor)sender).SelectedIndex)
                    return;
                if (Value is sbyte && (sbyte)Value == ((XamComboEditor)sender).SelectedIndex)
                    return;
                SetValue(ValueProperty, ((XamComboEditor)sender).SelectedIndex);
            }
        }

        private void CbBoolelectedItemChanged(object sender, SelectionChangedEventArgs e)
        {
            // a bit weird case... if the control's ItemValue has been updated, it will trigger this value changed event... (is it a bug?) 
            // anyway in this case, just return the method...
            if (VirtualValue != null && VirtualValue.Type != null && !VirtualValue.Type.Equals("bool"))
                return;

            if (Value != null && Value is bool)
            {
                // Index 0 is "True", as set in the constructor.
                bool curValue = (((XamComboEditor)sender).SelectedIndex == 0);
                if ((bool)Value == curValue)
                    return;
                SetValue(ValueProperty, curValue);
            }
        }
    }
}
