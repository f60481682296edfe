namespace Pelnolia.VPSystem.VPManagement.Attributes
{
    using System;

    /// <summary>
    /// Marks a property that the fieldbus configuration takes its value from.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class FieldConfigurationAttribute : Attribute
    {
    }
}
