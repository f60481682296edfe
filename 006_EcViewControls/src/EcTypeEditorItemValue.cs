/*
 * Holds an editor value as text plus a kind tag such as "ulong", "long", "double", "enumvalue",
 * "bool" or "string". IsControlVisible tells whether the control for a given kind should show, and
 * GetValue parses the text back into a typed object for the kind.
 */
namespace EcViewControls
{
    using System.Windows;

    public class EcTypeEditorItemValue
    {
        public string Type { get; set; }
        public string Value { get; set; }

        public EcTypeEditorItemValue()
        {
            // A new instance starts as an empty string value.
            Type = "string";
            Value = "";
        }

        public EcTypeEditorItemValue(string type, object value)
        {
            Type = type;
            // A null non-string value is stored as "0", not as an empty string.
            if (value is string)
                Value = (string)value;
            else
                Value = value != null ? value.ToString() : "0";
        }

        public Visibility IsControlVisible(string type)
        {
            // With no kind set, every control is hidden.
            if (Type == null)
                return Visibility.Hidden;
            return Type.Equals(type) ? Visibility.Visible : Visibility.Hidden;
        }

        public object GetValue()
        {
            if (Type.Equals("ulong"))
            {
                ulong nValue;
                // Unparsable text returns a boxed int 0, not a ulong.
                if (!ulong.TryParse(Value, out nValue))
                    return 0;
                return nValue;
            }
            else if (Type.Equals("long"))
            {
                long nValue;
                if (!long.TryParse(Value, out nValue))
                    return 0;
                return nValue;
            }
            else if (Type.Equals("double"))
            {
                double nValue;
                if (!double.TryParse(Value, out nValue))
                    return 0;
                return nValue;
            }
            else if (Type.Equals("enumvalue"))
            {
                int nValue;
                // Empty or unparsable enum text falls through and returns the raw string.
                if (!string.IsNullOrEmpty(Value) && int.TryParse(Value, out nValue))
                    return nValue;
            }
            else if (Type.Equals("bool"))
            {
                bool nValue;
                // The bool kind maps to a list index: "True" gives 0, "False" gives 1, and
                // anything unparsable gives 1, matching the "True", "False" order of the editor's
                // bool choices.
                if (!string.IsNullOrEmpty(Value) && bool.TryParse(Value, out nValue))
                    return (nValue ? 0 : 1);
                else
                    return 1;
            }
            return Value;
        }
    }
}
