namespace Pelnolia.VPSystem.VPTypes.BaseTypes
{
    /// <summary>
    /// The result of a validation: whether the value is valid and, if not, why.
    /// </summary>
    public class VPValidationResult
    {
        public VPValidationResult(bool isValid, string errorMessage = "")
        {
            IsValid = isValid;
            ErrorMessage = errorMessage;
        }

        public bool IsValid { get; }

        public string ErrorMessage { get; }
    }
}
