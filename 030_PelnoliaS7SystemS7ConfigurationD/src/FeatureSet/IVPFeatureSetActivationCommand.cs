/*
 * Declares a command for a target item id, executed on or reverted from a device, with a can-check
 * for each and a test of whether the device's configuration matches its result.
 */
namespace Pelnolia.S7System.S7Configuration.Data.FeatureSet
{
    using System;

    using Pelnolia.VPSystem.VPObjects.VPModuls;

    public interface IVPFeatureSetActivationCommand
    {
        Guid TargetItemId { get; }

        bool CanExecute(IVPDevice device);

        bool Execute(IVPDevice device, bool withDeleteElements);

        bool CanRevert(IVPDevice device);

        bool Revert(IVPDevice device, bool withDeleteElements);

        bool IsConfigurationMatchesCommandResult(IVPDevice device);
    }
}
