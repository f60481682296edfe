namespace Pelnolia.VPSystem.VPManagement.Attributes
{
    using System;

    /// <summary>
    /// Marks a property that belongs to the configuration of its owner.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class IsConfigurationAttribute : Attribute
    {
    }
}
