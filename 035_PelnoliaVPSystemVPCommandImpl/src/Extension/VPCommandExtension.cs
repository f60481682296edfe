/*
 * Provides typed get and set access to three named values kept on a request command:
 * "CommandData", "DialogReference" and "Result". Each call goes through GetPropertyValue or
 * SetPropertyValue under that fixed name, so the getter and setter of a pair must agree on the
 * type. On a null context, getters return a default and setters do nothing.
 */
using System.Windows.Controls;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPCommandImpl.Extension
{
    public static class VPCommandExtension
    {
        public static TType CommandContent<TType>(this IVPRequestCommandExtension context) where TType : IVPMessageContentOwner
        {
            if (context == null) return default(TType);
            return context.GetPropertyValue<TType>("CommandData");
        }

        public static void CommandContent<TType>(this IVPRequestCommandExtension context, TType contentData) where TType : IVPMessageContentOwner
        {
            context?.SetPropertyValue("CommandData", contentData);
        }

        public static TType DialogReference<TType>(this IVPRequestCommandExtension context) where TType : ContentControl
        {
            // TType is constrained to ContentControl, a reference type, so a null context yields
            // null.
            return context?.GetPropertyValue<TType>("DialogReference");
        }

        public static void DialogReference<TType>(this IVPRequestCommandExtension context, TType dialogReference) where TType : ContentControl
        {
            context?.SetPropertyValue("DialogReference", dialogReference);
        }

        public static TResult GetResult<TResult>(this IVPRequestCommandExtension context, TResult @default)
        {
            if (context == null) return @default;
            return context.GetPropertyValue<TResult>("Result");
        }

        public static void SetResult<TResult>(this IVPRequestCommandExtension context, TResult result)
        {
            context?.SetPropertyValue("Result", result);
        }
    }
}
