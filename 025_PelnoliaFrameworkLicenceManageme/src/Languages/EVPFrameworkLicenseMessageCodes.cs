namespace Pelnolia.Framework.LicenceManagement.Languages
{
    /// <summary>
    /// Text ids of the licence messages, in the range 53000000 to 53000099 of this assembly's
    /// language file (the activation dialog reads its other texts there by number).
    /// </summary>
    public enum EVPFrameworkLicenseMessageCodes
    {
        Licensing = 53000015,
        NoActivationKeyFound = 53000016,
        WrongActivationKeyFound = 53000017,
        NoActivationNumberFound = 53000018,
        NoSerialNumberFound = 53000019,
        DemoActivationExpired = 53000020,
        MoviconActivation = 53000021
    }
}
