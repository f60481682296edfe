/*
 * Typed list of parameter value dependencies; all behavior comes from Collection.
 */
using System.Collections.ObjectModel;



namespace Pelnolia.S7System.S7Configuration.Implementations
{
  internal class VPS7ParameterValueDependencies:Collection<IVPS7ParameterValueDependency>, IVPS7ParameterValueDependencies
  {
  }
}
