using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Pelnolia.VPSystem.VPTypes.Extension
{
    /// <summary>
    /// Raises a property change named by an expression, such as <c>p =&gt; p.Owner.ItemTree</c>.
    /// </summary>
    public static class VPPropertyChangedExtension
    {
        /// <summary>
        /// Raises the change of the last property of the path on the object that owns it, through
        /// that object's OnPropertyChanged(string) or RaisePropertyChanged(string).
        /// </summary>
        /// <param name="source">The object the path starts at.</param>
        /// <param name="property">The property path.</param>
        /// <param name="transfer">True to hand the change over to the UI thread when raised elsewhere;
        /// false to raise it on the calling thread.</param>
        public static void RaisePropertyChanged<T, TProperty>(this T source, Expression<Func<T, TProperty>> property, bool transfer = true)
        {
            if(!(property.Body is MemberExpression member))
            {
                throw new ArgumentException("The expression must name a property.", nameof(property));
            }
            var owner = member.Expression is ParameterExpression
                ? source
                : Expression.Lambda(member.Expression, property.Parameters).Compile().DynamicInvoke(source);
            RaisePropertyChanged(owner, member.Member.Name, transfer);
        }

        /// <summary>
        /// Raises the change of the named property of the object, as above.
        /// </summary>
        public static void RaisePropertyChanged<T>(this T owner, string propertyName, bool transfer = true)
        {
            if(owner == null)
            {
                return;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var raise = owner.GetType().GetMethod("OnPropertyChanged", flags, null, new[] { typeof(string) }, null)
                        ?? owner.GetType().GetMethod("RaisePropertyChanged", flags, null, new[] { typeof(string) }, null);
            if(raise == null)
            {
                return;
            }
            Action notify = () => raise.Invoke(owner, new object[] { propertyName });
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            if(transfer && dispatcher != null && !dispatcher.CheckAccess())
            {
                dispatcher.Invoke(notify);
            }
            else
            {
                notify();
            }
        }
    }
}
