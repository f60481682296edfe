namespace Pelnolia.VPSystem.VPTypes.BaseTypes
{
    /// <summary>
    /// The value a call returns.
    /// </summary>
    /// <typeparam name="T">Type of the value.</typeparam>
    public class VPResult<T>
    {
        public VPResult(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
