namespace EcEniEngine
{
    /// <summary>
    /// A value and its text of an enum data type (EnumInfo).
    /// </summary>
    public class EcInfoOdDataTypeEnumConstant
    {
        public string Text { get; set; }
        public int Enum { get; set; }
    }
}
