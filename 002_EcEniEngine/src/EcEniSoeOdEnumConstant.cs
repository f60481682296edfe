namespace EcEniEngine
{
    /// <summary>
    /// A named value of an enum parameter.
    /// </summary>
    public class EcEniSoeOdEnumConstant
    {
        public string Name { get; set; }
        public int Value { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
