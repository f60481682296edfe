namespace Pelnolia.Communication.Password.PasswordRequest
{
    /// <summary>
    /// Outcome of a device's access check: whether a password is required, the last password sent,
    /// and whether it was wrong or the prompt was cancelled.
    /// </summary>
    public interface IVPAccessCheck
    {
        string Password { get; set; }
        bool SignInRequired { get; set; }
        bool IsWrongPassword { get; set; }
        bool IsCanceled { get; set; }
    }
}
