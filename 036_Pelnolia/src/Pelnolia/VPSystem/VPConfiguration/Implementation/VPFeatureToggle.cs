using System;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement.Toggle;

namespace Pelnolia.VPSystem.VPConfiguration.Implementation
{
    /// <summary>
    /// The state of one feature toggle as the feature configuration describes it.
    /// </summary>
    public class VPFeatureToggle : IVPFeatureToggle
    {
        public VPFeatureToggle(bool isOn)
        {
            IsOn = isOn;
        }

        public bool IsOn { get; }

        public void RunActionIfOff(Action offAction)
        {
            if (!IsOn) offAction();
        }

        /// <summary>
        /// A toggle that is on returns the default of TResult without calling offFunc.
        /// </summary>
        public TResult RunActionIfOff<TResult>(Func<TResult> offFunc)
        {
            return IsOn ? default(TResult) : offFunc();
        }

        public void RunActionIfOn(Action onAction)
        {
            if (IsOn) onAction();
        }

        /// <summary>
        /// A toggle that is off returns the default of TResult without calling onAction.
        /// </summary>
        public TResult RunActionIfOn<TResult>(Func<TResult> onAction)
        {
            return IsOn ? onAction() : default(TResult);
        }
    }
}
