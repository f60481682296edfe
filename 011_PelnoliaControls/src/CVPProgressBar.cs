/*
 * Extends the animated progress bar so that, when enabled, every value change also sends the
 * completion percentage through the dynamic event manager before the base handling runs.
 */
using System.Windows;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Controls
{
	public class CVPProgressBar : ActiproSoftware.Windows.Controls.AnimatedProgressBar
	{
		public static readonly DependencyProperty ShowStatusBarProgressProperty = DependencyProperty.Register(nameof(ShowStatusBarProgress), typeof(bool), typeof(CVPProgressBar), new PropertyMetadata(false));

		public bool ShowStatusBarProgress
		{
			get
			{
				return (bool)this.GetValue(ShowStatusBarProgressProperty);
			}
			set
			{
				this.SetValue(ShowStatusBarProgressProperty, value);
			}
		}

		protected override void OnValueChanged(double oldValue, double newValue)
		{
			// A positive Maximum keeps the division defined; for example, value 30 of maximum 120
			// sends 25.0.
			if (Maximum > 0 && ShowStatusBarProgress)
			{
				VPDynamicEventManager.Instance.InvokeHandler(
					VPBindingManager.Instance,
					"{1E33B79E-EE0D-4A84-A329-4EA9FDF8CC16}",
						new object[] { (newValue / Maximum) * 100.0d }
				);

			}

			base.OnValueChanged(oldValue, newValue);
		}
	}
}
