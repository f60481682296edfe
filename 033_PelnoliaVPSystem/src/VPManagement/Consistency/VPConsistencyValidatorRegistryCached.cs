/*
 * Wraps the plain registry and keeps one validator per type in a concurrent dictionary, so
 * repeated requests for a type return the same instance. The static constructor builds the single
 * Instance, and the private constructor allows no other.
 */
using System;
using System.Collections.Concurrent;

namespace Pelnolia.VPSystem.VPManagement.Consistency
{
	/// <summary>
	/// Caches validator instances in a thread-safe dictionary..
	/// </summary>
	public class VPConsistencyValidatorRegistryCached : IVPConsistencyValidatorRegistry
	{
		private readonly IVPConsistencyValidatorRegistry _consistencyValidatorRegistry;
		private readonly ConcurrentDictionary<Type, IVPConsistencyValidator> _consistencyValidators;

		/// <summary>
		/// Typed as the interface, because GetConsistencyValidator is implemented explicitly and is
		/// reachable only through it.
		/// </summary>
		public static IVPConsistencyValidatorRegistry Instance { get; private set; }

		static VPConsistencyValidatorRegistryCached()
		{
			Instance = new VPConsistencyValidatorRegistryCached(new VPConsistencyValidatorRegistry());
		}

		private VPConsistencyValidatorRegistryCached(IVPConsistencyValidatorRegistry consistencyValidatorRegistry)
		{
			if (consistencyValidatorRegistry == null)
				throw new ArgumentNullException("consistencyValidatorRegistry");

			_consistencyValidatorRegistry = consistencyValidatorRegistry;
			_consistencyValidators = new ConcurrentDictionary<Type, IVPConsistencyValidator>();
		}

		#region Implementation of IVPConsistencyValidatorRegistry

		IVPConsistencyValidator IVPConsistencyValidatorRegistry.GetConsistencyValidator<T>()
		{
			// Under contention the factory may run more than once for a type, but GetOrAdd stores
			// and returns only one instance.
			return _consistencyValidators.GetOrAdd(typeof (T), (Type type) =>
			{
				return _consistencyValidatorRegistry.GetConsistencyValidator<T>();
			});
		}
		#endregion
	}
}
