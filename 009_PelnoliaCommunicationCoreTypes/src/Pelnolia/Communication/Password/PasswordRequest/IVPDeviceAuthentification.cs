namespace Pelnolia.Communication.Password.PasswordRequest
{
    /// <summary>
    /// A device connection that a password prompt answers: with the password entered, or with a cancel.
    /// </summary>
    public interface IVPDeviceAuthentification
    {
        void SendPasswordAuthentification(string password);
        void CancelAuthentification();
    }
}
