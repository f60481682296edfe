using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model.Commands;
using Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model.Importer;
using Pelnolia.VPSystem.VPObjects.VPModuls;

namespace Pelnolia.S7System.S7Configuration.Data.FeatureSet.Model
{
	/// <summary>
	/// A feature of the PLC feature description, joined with the activation commands of the
	/// template feature set that has its FeatureId.
	/// </summary>
	public class VPFeatureSet : IVPFeatureSet
	{
		private readonly List<IVPFeatureSetActivationCommand> _commands = new List<IVPFeatureSetActivationCommand>();

		private readonly List<IVPFeatureSet> _dependencies = new List<IVPFeatureSet>();

		public Guid Id { get; private set; }

		public string Name { get; private set; }

		public IVPFeatureGroup Group { get; private set; }

		public IVPFeatureInfo Info { get; private set; }

		public IEnumerable<IVPFeatureSet> Dependencies => _dependencies;

		public IDictionary<string, string> Parameters { get; } = new Dictionary<string, string>();

		/// <summary>
		/// Active when every command finds its result in the device.
		/// </summary>
		public bool IsActive(IVPDevice device)
		{
			return _commands.All(c => c.IsConfigurationMatchesCommandResult(device));
		}

		/// <summary>
		/// Activates the dependencies that are not active first, then runs every command whose
		/// result is not yet in the device; stops at the first failure.
		/// </summary>
		public bool Activate(IVPDevice device, bool withDeleteElements)
		{
			if (_dependencies.Any(d => !d.IsActive(device) && !d.Activate(device, withDeleteElements)))
				return false;
			foreach (var command in _commands.Where(c => !c.IsConfigurationMatchesCommandResult(device)))
			{
				if (!command.CanExecute(device) || !command.Execute(device, withDeleteElements))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Reverts, in reverse order, the commands whose result is in the device; the
		/// dependencies stay active.
		/// </summary>
		public bool Deactivate(IVPDevice device, bool withDeleteElements)
		{
			foreach (var command in Enumerable.Reverse(_commands).Where(c => c.IsConfigurationMatchesCommandResult(device)))
			{
				if (!command.CanRevert(device) || !command.Revert(device, withDeleteElements))
					return false;
			}
			return true;
		}

		public bool CanBeActivated(IVPDevice device)
		{
			return _dependencies.All(d => d.IsActive(device) || d.CanBeActivated(device)) &&
			       _commands.All(c => c.IsConfigurationMatchesCommandResult(device) || c.CanExecute(device));
		}

		public bool CanBeReverted(IVPDevice device)
		{
			return _commands.All(c => !c.IsConfigurationMatchesCommandResult(device) || c.CanRevert(device));
		}

		public static IVPFeatureSet Parse(PlcFeatureConfigurationFeature feature, FeatureSets rawDeviceFeatureSets, IVPFeatureSetUiConfiguration uiConfiguration)
		{
			// Guid.Parse throws on a malformed FeatureId, so a bad description fails the whole parse.
			var featureSet = new VPFeatureSet
			{
				Id = Guid.Parse(feature.FeatureId),
				Name = feature.Name,
				Group = uiConfiguration?.Groups.FirstOrDefault(g => g.GroupId == feature.GroupId)
			};
			foreach (var parameter in feature.Parameters ?? new ParametersTypeParameter[0])
				featureSet.Parameters[parameter.Name] = parameter.Value;

			// A feature without a template feature set has no info and no commands.
			var template = rawDeviceFeatureSets?.FeatureSet?.FirstOrDefault(f => f.Id != null && Guid.Parse(f.Id) == featureSet.Id);
			featureSet.Info = template?.Info;
			featureSet._commands.AddRange((template?.ActivationCommands ?? new object[0]).Select(c => ParseCommand(feature, c)).Where(c => c != null));

			// A dependency is parsed as a feature of its own, with its own parameters.
			featureSet._dependencies.AddRange((feature.Dependencies ?? new PlcFeatureConfigurationFeatureDependency[0]).Select(d => Parse(
				new PlcFeatureConfigurationFeature
				{
					Name = d.Name, FeatureId = d.FeatureId, GroupId = d.GroupId, TargetItemGuid = d.TargetItemGuid, Target = d.Target,
					Parameters = d.Parameters, Dependencies = new PlcFeatureConfigurationFeatureDependency[0]
				}, rawDeviceFeatureSets, uiConfiguration)));
			return featureSet;
		}

		private static IVPFeatureSetActivationCommand ParseCommand(PlcFeatureConfigurationFeature feature, object description)
		{
			switch (description)
			{
				case FeatureSetsFeatureSetActivationCommandsActivateFieldbusSynchronizeWithOb6X ob6X:
					return ActivateFieldbusSynchronizeWithOb6XCommand.Parse(feature, ob6X);
				case FeatureSetsFeatureSetActivationCommandsDeactivateVirtualFieldbusWithEthernet virtualFieldbus:
					return DeactivateVirtualFieldbusWithEthernetCommand.Parse(feature, virtualFieldbus);
				case FeatureSetsFeatureSetActivationCommandsActivateMotionControlAxes axes:
					return VPActivateMotionControlAxesCommand.Parse(feature, axes);
				case FeatureSetsFeatureSetActivationCommandsActivateMotionControlSystem motionControl:
					return VPActivateMotionControlFeatureCommand.Parse(feature, motionControl);
				case FeatureSetsFeatureSetActivationCommandsActivateProfibus profibus:
					return VPActivateProfibusCommand.Parse(feature, profibus);
			}
			return null;
		}
	}
}
