/*
 * Configuration contract that maps syntax setting names to on/off flags in a dictionary.
 */
using System.Collections.Generic;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;

namespace Pelnolia.VPSystem.VPConfiguration.Configurations
{
  public interface IVPS7SyntaxConfiguration : IVPConfiguration
  {
    Dictionary<string, bool> SyntaxConfiguration { get; }
  }
}
