namespace EcEniEngine
{
    /// <summary>
    /// A named value of an enum entry.
    /// </summary>
    public class EcEniCoeOdEnumConstant
    {
        public string Name { get; set; }
        public int Value { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
