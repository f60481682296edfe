/*
 * A progress indicator control that exposes its colours, label, text and abort command as
 * dependency properties for its style to bind to. The constructor applies a style looked up in the
 * application's resources and hooks Loaded. Loading, or a later colour change once loaded, raises
 * the bubbling AnimationActivated routed event. An extension assigned through
 * ProgressExtensionInstance is kept in the private ProgressExtension, and its ProgressChanged
 * event drives ProgressText and ProgressTextVisible. Dispose detaches the handlers and clears
 * AbortCommand, and later calls to Dispose do nothing.
 */
namespace Pelnolia.Controls
{
	#region

	using System;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;

	using Pelnolia.VPSystem.VPManagement;
	using Pelnolia.VPSystem.VPTypes.BaseTypes;

	#endregion

	public class CVPProgressAnimation : UserControl, IDisposable
	{
		public Color ProgressColorBegin
		{
			get
			{
				return (Color)this.GetValue(ProgressColorBeginProperty);
			}
			set
			{
				this.SetValue(ProgressColorBeginProperty, value);
			}
		}

		public Color ProgressColorEnd
		{
			get
			{
				return (Color)this.GetValue(ProgressColorEndProperty);
			}
			set
			{
				this.SetValue(ProgressColorEndProperty, value);
			}
		}

		/// <summary>
		/// Both colour properties share this callback, so the brush follows whichever colour
		/// changed last. For example, setting Begin to Red and then End to Blue leaves a blue
		/// brush. AnimationActivated is raised again only once the control is loaded, because
		/// before that OnLoadedHandler raises it.
		/// </summary>
		private static void OnDpProgressColorChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
		{
			var instance = target as CVPProgressAnimation;
			if (instance == null)
			{
				return;
			}

			if (e.NewValue != null)
			{
				instance.ProgressColorBrush = new SolidColorBrush((Color)e.NewValue);
			}

			if (instance.IsLoaded)
			{
				instance.InitializeInstance();
			}
		}

		public Brush ProgressColorBrush
		{
			get
			{
				return (Brush)this.GetValue(ProgressColorBrushProperty);
			}
			set
			{
				this.SetValue(ProgressColorBrushProperty, value);
			}
		}

		public string ProgressLabel
		{
			get
			{
				return (string)this.GetValue(ProgressLabelProperty);
			}
			set
			{
				this.SetValue(ProgressLabelProperty, value);
			}
		}

		public double ProgressFontSize
		{
			get
			{
				return (double)this.GetValue(ProgressFontSizeProperty);
			}
			set
			{
				this.SetValue(ProgressFontSizeProperty, value);
			}
		}

		public IVPProgressExtension ProgressExtensionInstance
		{
			get
			{
				return (IVPProgressExtension)this.GetValue(ProgressExtensionInstanceProperty);
			}
			set
			{
				this.SetValue(ProgressExtensionInstanceProperty, value);
			}
		}

		/// <summary>
		/// The handler is removed from the previously stored extension before it is added to the
		/// new one, so a replaced extension no longer updates this control. When the new value is
		/// null, only the removal step runs.
		/// </summary>
		private static void OnProgressExtensionInstanceChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
		{
			var instance = target as CVPProgressAnimation;
			if (instance == null)
			{
				return;
			}

			if (instance.ProgressExtension != null)
			{
				instance.ProgressExtension.ProgressChanged -= instance.OnProgressChanged;
			}

			if (instance.ProgressExtensionInstance != null)
			{
				instance.ProgressExtension = instance.ProgressExtensionInstance;
				instance.ProgressExtension.ProgressChanged += instance.OnProgressChanged;
			}
		}

		/// <summary>
		/// This holds the extension the handler was attached to, so the handler can later be
		/// removed from that same object.
		/// </summary>
		private IVPProgressExtension ProgressExtension { get; set; }

		public string ProgressText
		{
			get
			{
				return (string)this.GetValue(ProgressTextProperty);
			}
			set
			{
				this.SetValue(ProgressTextProperty, value);
			}
		}

		public Visibility ProgressTextVisible
		{
			get
			{
				return (Visibility)this.GetValue(ProgressTextVisibleProperty);
			}
			set
			{
				this.SetValue(ProgressTextVisibleProperty, value);
			}
		}

		public VPDelegateCommand AbortCommand
		{
			get
			{
				return (VPDelegateCommand)this.GetValue(AbortCommandProperty);
			}
			set
			{
				this.SetValue(AbortCommandProperty, value);
			}
		}

		/// <summary>
		/// Assigning any command makes AbortCommandVisible Visible, and assigning null collapses
		/// it.
		/// </summary>
		private static void OnAbortCommandChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
		{
			var instance = target as CVPProgressAnimation;
			if (instance == null)
			{
				return;
			}

			instance.AbortCommandVisible = e.NewValue != null ? Visibility.Visible : Visibility.Collapsed;
		}

		public Visibility AbortCommandVisible
		{
			get
			{
				return (Visibility)this.GetValue(AbortCommandVisibleProperty);
			}
			set
			{
				this.SetValue(AbortCommandVisibleProperty, value);
			}
		}

		/// <summary>
		/// Without a running Application, the constructor neither sets a style nor hooks Loaded.
		/// AnimationActivated can then be raised only by a colour change on a loaded control.
		/// </summary>
		public CVPProgressAnimation()
		{
			if (Application.Current == null)
			{
				return;
			}

			// The style is found by its resource key. If the key is absent, the control keeps its
			// default style.
			var contentStyle = Application.Current.TryFindResource(ProgressAnimationStyle);
			if (contentStyle != null)
			{
				this.Style = (Style)contentStyle;
			}

			this.Loaded += this.OnLoadedHandler;
			this.BringIntoView();
		}

		private void OnLoadedHandler(object sender, RoutedEventArgs args)
		{
			this.InitializeInstance();
		}

		/// <summary>
		/// Nothing happens while no extension is attached. The text and its visibility follow
		/// Active: an inactive extension clears the text and collapses it.
		/// </summary>
		private void OnProgressChanged(object sender, EventArgs e)
		{
			if (this.ProgressExtension == null)
			{
				return;
			}

			// The updates run inside a lambda passed to BackgroundActionAsync. They read the
			// extension's state when the lambda runs, not when the event fired.
			VPApplicationDispatcherContainer.BackgroundActionAsync(() =>
				{
					this.ProgressText = this.ProgressExtension.Active ? this.ProgressExtension.ProgressText : string.Empty;
					this.ProgressTextVisible = this.ProgressExtension.Active ? Visibility.Visible : Visibility.Collapsed;
				});
		}

		/// <summary>
		/// Design-time hosts skip activation. UpdateLayout runs before the event is raised, so
		/// handlers see the control already laid out.
		/// </summary>
		private void InitializeInstance()
		{
			if (DesignerProperties.GetIsInDesignMode(this))
			{
				return;
			}

			this.UpdateLayout();
			this.RaiseAnimationActivatedEvent();
		}

		public event RoutedEventHandler AnimationActivated
		{
			add
			{
				this.AddHandler(CVPProgressAnimation.AnimationActivatedEvent, value);
			}
			remove
			{
				this.RemoveHandler(CVPProgressAnimation.AnimationActivatedEvent, value);
			}
		}

		private void RaiseAnimationActivatedEvent()
		{
			// The event bubbles from this control up through its ancestors.
			var newEventArgs = new RoutedEventArgs(CVPProgressAnimation.AnimationActivatedEvent);
			this.RaiseEvent(newEventArgs);
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// _disposedValue turns every call after the first into a no-op. With disposing false, only
		/// the flag is set.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (this._disposedValue)
			{
				return;
			}

			if (disposing)
			{
				if (this.ProgressExtension != null)
				{
					this.ProgressExtension.ProgressChanged -= this.OnProgressChanged;
				}

				this.Loaded -= this.OnLoadedHandler;
				// Clearing the command runs OnAbortCommandChanged, which collapses
				// AbortCommandVisible.
				this.AbortCommand = null;
			}

			this._disposedValue = true;
		}

		/// <summary>
		/// This is the resource key of the style applied in the constructor.
		/// </summary>
		private const string ProgressAnimationStyle = "PELNOLIA_ProgressAnimationStyle";
		/// <summary>
		/// Both colours default to Indigo, while the brush defaults to Black. The brush therefore
		/// stays black until a colour is set to a value different from its current one, because
		/// only a change runs the callback.
		/// </summary>
		public static readonly DependencyProperty ProgressColorBeginProperty = DependencyProperty.Register("ProgressColorBegin", typeof(Color), typeof(CVPProgressAnimation), new UIPropertyMetadata(Colors.Indigo, OnDpProgressColorChanged));
		public static readonly DependencyProperty ProgressColorEndProperty = DependencyProperty.Register("ProgressColorEnd", typeof(Color), typeof(CVPProgressAnimation), new UIPropertyMetadata(Colors.Indigo, OnDpProgressColorChanged));
		public static readonly DependencyProperty ProgressColorBrushProperty = DependencyProperty.Register("ProgressColorBrush", typeof(Brush), typeof(CVPProgressAnimation), new UIPropertyMetadata(new SolidColorBrush(Colors.Black)));
		public static readonly DependencyProperty ProgressLabelProperty = DependencyProperty.Register("ProgressLabel", typeof(string), typeof(CVPProgressAnimation), new UIPropertyMetadata("Wait.."));
		public static readonly DependencyProperty ProgressFontSizeProperty = DependencyProperty.Register("ProgressFontSize", typeof(double), typeof(CVPProgressAnimation), new UIPropertyMetadata(Double.NaN));
		public static readonly DependencyProperty ProgressExtensionInstanceProperty = DependencyProperty.Register("ProgressExtensionInstance", typeof(IVPProgressExtension), typeof(CVPProgressAnimation), new FrameworkPropertyMetadata(null, OnProgressExtensionInstanceChanged));
		public static readonly DependencyProperty ProgressTextProperty = DependencyProperty.Register("ProgressText", typeof(string), typeof(CVPProgressAnimation), new PropertyMetadata(string.Empty));
		public static readonly DependencyProperty ProgressTextVisibleProperty = DependencyProperty.Register("ProgressTextVisible", typeof(Visibility), typeof(CVPProgressAnimation), new PropertyMetadata(Visibility.Collapsed));
		public static readonly DependencyProperty AbortCommandProperty = DependencyProperty.Register("AbortCommand", typeof(VPDelegateCommand), typeof(CVPProgressAnimation), new FrameworkPropertyMetadata(null, OnAbortCommandChanged));
		public static readonly DependencyProperty AbortCommandVisibleProperty = DependencyProperty.Register("AbortCommandVisible", typeof(Visibility), typeof(CVPProgressAnimation), new PropertyMetadata(Visibility.Collapsed));

		public static readonly RoutedEvent AnimationActivatedEvent = EventManager.RegisterRoutedEvent(
		"AnimationActivated",
		RoutingStrategy.Bubble,
		typeof(RoutedEventHandler),
		typeof(CVPProgressAnimation));

		/// <summary>
		/// This flag is set at the end of Dispose(bool) and checked at its start.
		/// </summary>
		private bool _disposedValue;
	}
}
