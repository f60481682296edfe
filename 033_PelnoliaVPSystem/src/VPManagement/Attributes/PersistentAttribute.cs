namespace Pelnolia.VPSystem.VPManagement.Attributes
{
    using System;

    /// <summary>
    /// Marks a field or property whose value is stored with its owner under the given key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class PersistentAttribute : Attribute
    {
        public PersistentAttribute(int key)
        {
            Key = key;
        }

        public int Key { get; }
    }
}
