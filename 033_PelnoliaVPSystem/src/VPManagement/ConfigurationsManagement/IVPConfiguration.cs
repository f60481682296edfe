/*
 * Describes a named configuration with a settable Guid id, which exposes its source object and a
 * collection of configuration nodes as its content.
 */
namespace Pelnolia.VPSystem.VPManagement.ConfigurationsManagement
{
    using System;

    public interface IVPConfiguration
    {
        object Source { get; }
        string Name { get; }
        Guid Id { get; set; }

        IVPConfigurationNodeCollection Content { get; }
    }
}
