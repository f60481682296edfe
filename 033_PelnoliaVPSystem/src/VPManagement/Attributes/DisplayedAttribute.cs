namespace Pelnolia.VPSystem.VPManagement.Attributes
{
    using System;

    /// <summary>
    /// Marks a property that is shown to the user but not stored.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class DisplayedAttribute : Attribute
    {
    }
}
