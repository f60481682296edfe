namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    /// <summary>
    /// Values are explicit, so events passed as numbers keep their meaning when members are added
    /// at the end.
    /// </summary>
    public enum EVPEventType
    {
        AppendDevice = 0,
        AppendComponent = 1,
        RemoveDevice = 2,
        RemoveComponent = 3,
        GeneralChange = 4,
        AddressChange = 5,

        // Names under which the address manager uses the events above.
        Add = AppendDevice,
        Added = AppendComponent,
        Remove = RemoveDevice,
        Removed = RemoveComponent,
        ChangeCurrent = AddressChange
    }
}
