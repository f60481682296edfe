namespace Pelnolia.Communication.Core.Interfaces
{
    /// <summary>
    /// One typed parameter of a command or an answer; the value is handed over untyped.
    /// </summary>
    public interface IVPParam
    {
        /// <summary>
        /// Converts and stores the value; false when it does not fit the parameter's type.
        /// </summary>
        bool SetValue(object value);

        object GetValue();

        string GetValueAsString();
    }
}
