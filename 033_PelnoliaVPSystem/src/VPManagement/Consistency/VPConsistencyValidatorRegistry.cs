/*
 * Creates a new validator of type T on every call through Activator, which requires T to have a
 * public parameterless constructor.
 */
using System;

namespace Pelnolia.VPSystem.VPManagement.Consistency
{
	public class VPConsistencyValidatorRegistry : IVPConsistencyValidatorRegistry
	{
		#region Implementation of IVPConsistencyValidatorRegistry
		IVPConsistencyValidator IVPConsistencyValidatorRegistry.GetConsistencyValidator<T>()
		{
			return (IVPConsistencyValidator)Activator.CreateInstance(typeof(T));
		}
		#endregion
	}
}
