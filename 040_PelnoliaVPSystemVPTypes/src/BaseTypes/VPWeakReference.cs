using System;

namespace Pelnolia.VPSystem.VPTypes.BaseTypes
{
    /// <summary>
    /// A typed weak reference: <see cref="Target"/> is null once the object was collected.
    /// </summary>
    /// <typeparam name="T">Type of the referenced object.</typeparam>
    public class VPWeakReference<T> where T : class
    {
        private readonly WeakReference<T> _reference;

        public VPWeakReference(T target)
        {
            _reference = new WeakReference<T>(target);
        }

        public T Target => _reference.TryGetTarget(out T target) ? target : null;
    }
}
