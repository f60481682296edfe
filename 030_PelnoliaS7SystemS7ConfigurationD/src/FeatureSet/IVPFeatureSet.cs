/*
 * Declares a feature set with id, name, group, info, dependencies on other feature sets and string
 * parameters. Per-device members query its state, activate or deactivate it with a delete-elements
 * flag, and check whether either is allowed.
 */
namespace Pelnolia.S7System.S7Configuration.Data.FeatureSet
{
    using System;
    using System.Collections.Generic;

    using Pelnolia.VPSystem.VPObjects.VPModuls;

    public interface IVPFeatureSet
    {
        Guid Id { get; }

        string Name { get; }

        IVPFeatureGroup Group { get; }

        IVPFeatureInfo Info { get; }

        IEnumerable<IVPFeatureSet> Dependencies { get; }

        IDictionary<string, string> Parameters { get; }

        bool IsActive(IVPDevice device);

        bool Activate(IVPDevice device, bool withDeleteElements);

        bool Deactivate(IVPDevice device, bool withDeleteElements);

        bool CanBeActivated(IVPDevice device);

        bool CanBeReverted(IVPDevice device);
    }
}
