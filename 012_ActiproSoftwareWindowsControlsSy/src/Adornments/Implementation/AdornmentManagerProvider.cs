using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using ActiproSoftware.Text.Utility;
using Pelnolia.Controls.SyntaxEditor.Products;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments.Implementation {
	/// <summary>
	/// Provides creation and singleton services for an <see cref="IAdornmentManager"/>.
	/// </summary>
	/// <typeparam name="TManager">The manager type.</typeparam>
	public class AdornmentManagerProvider<TManager> : IAdornmentManagerProvider where TManager : IAdornmentManager {

		/// <summary>
		/// Null means each GetAdornmentManager call builds a new manager. Otherwise one manager per
		/// view is cached in view.Properties.
		/// </summary>
		private object singletonKey;

		/// <summary>
		/// Initializes a new instance of the <see cref="AdornmentManagerProvider{TManager}"/> class.
		/// </summary>
		public AdornmentManagerProvider() : this(null) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdornmentManagerProvider{TManager}"/> class.
		/// </summary>
		/// <param name="singletonKey">An object to use as a key for singleton services.</param>
		public AdornmentManagerProvider(object singletonKey) {
			this.singletonKey = singletonKey;

			// Be sure the generic manager type has a valid constructor
			int constructorCount = 0;
			try {
				// Checked up front so a bad TManager fails at provider creation. It needs a public
				// instance constructor with one parameter of type ITextView or a type deriving
				// from it.
				ConstructorInfo[] constructors = typeof(TManager).GetConstructors(BindingFlags.Instance | BindingFlags.Public);
				if (constructors != null) {
					foreach (ConstructorInfo constructor in constructors) {
						ParameterInfo[] parameters = constructor.GetParameters();
						if ((parameters != null) && (parameters.Length == 1) && (typeof(ITextView).IsAssignableFrom(parameters[0].ParameterType))) constructorCount++;
					}
				}
			}
			catch (Exception exception) { throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, SR.GetString(SRName.ExAdornmentManagerConstructorUnableToLoad), typeof(TManager).FullName), exception); }
			if (constructorCount == 0) throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, SR.GetString(SRName.ExAdornmentManagerConstructorNotFound), typeof(TManager).FullName));
		}

		/// <summary>
		/// Gets an adornment manager for the specified view.
		/// </summary>
		/// <param name="view">The <see cref="ITextView"/> for which to retrieve an adornment manager.</param>
		public IAdornmentManager GetAdornmentManager(ITextView view) {
			if (view != null) {
				ConstructorInfo[] constructors = typeof(TManager).GetConstructors(BindingFlags.Instance | BindingFlags.Public);
				if (constructors != null) {
					foreach (ConstructorInfo constructor in constructors) {
						ParameterInfo[] parameters = constructor.GetParameters();
						// Here the parameter type must accept the concrete view type. The first
						// matching constructor in reflection order is used.
						if ((parameters != null) && (parameters.Length == 1) && (parameters[0].ParameterType.IsAssignableFrom(view.GetType()))) {
							if (this.singletonKey != null) return view.Properties.GetOrCreateSingleton<IAdornmentManager>(this.singletonKey, () => constructor.Invoke(new object[] { view }) as IAdornmentManager);
							else return constructor.Invoke(new object[] { view }) as IAdornmentManager;
						}
					}
				}
			}

			// Returned for a null view or when no constructor accepts this view's type.
			return null;
		}
	}
}
