/*
 * Derives the naming and addressing data for hardware I/O variables from an item that is either a
 * bus component or an I/O element. The constructor keeps whichever of the two casts succeeds. The
 * properties then read sizes, addresses and channel counts from the non-null side. GroupName and
 * NamePostfix build a readable group label and a short numeric suffix. GenerateTemplate must run
 * before VariablesPraefix, AddressPraefix and OperandType are read, because it sets all three for
 * one direction.
 */
namespace Pelnolia.S7System.S7VariableTable {

	using System;
	using System.Collections.Generic;
	using System.Globalization;

	using Pelnolia.VPSystem.VPObjects;
	using Pelnolia.VPSystem.VPObjects.Bus;
	using Pelnolia.VPSystem.VPObjects.VPComponents;
	using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
	using Pelnolia.VPSystem.VPObjects.VPElements;
	using static Pelnolia.VPSystem.VPObjects.VPObject;

	using Pelnolia.S7System.Enumeration;
	using Pelnolia.S7System.S7Variable;

	internal class VPS7VariablesTemplateHelper {

		private readonly VPBusComponent _cmpIo;
		private readonly IVPElementIo _elemIo;
		/// <summary>
		/// Either cast may yield null. Every property below reads whichever field is non-null.
		/// </summary>
		public VPS7VariablesTemplateHelper(VPItem item) {
			_cmpIo = item as VPBusComponent;
			_elemIo = item as IVPElementIo;

		}

		/// <summary>
		/// Type, addresses and bit sizes prefer the I/O element and fall back to the bus component.
		/// </summary>
		public EVPBusComponentType BusComponentType => _elemIo?.BusComponentType ?? _cmpIo.BusComponentType;
		public int InputStartAddress => _elemIo?.InputStartAdress ?? _cmpIo.InputStartAddress;
		public int OutputStartAddress => _elemIo?.OutputStartAdress ?? _cmpIo.OutputStartAddress;

		public int BitSizeInput => _elemIo?.BitSizeInput ?? _cmpIo.BitSizeInput;
		public int BitSizeOutput => _elemIo?.BitSizeOutput ?? _cmpIo.BitSizeOutput;

		/// <summary>
		/// Channel counts and channel byte size prefer the bus component and fall back to the
		/// element.
		/// </summary>
		public int ChannelCountInput => _cmpIo?.ChannelCountInput ?? _elemIo.ChannelCountInput;
		public int ChannelCountOutput => _cmpIo?.ChannelCountOutput ?? _elemIo.ChannelCountOutput;

		/// <summary>
		/// For an element, this takes the larger of its input and output counts, so 4 inputs and 8
		/// outputs give 8. For a component, it compares the input count with the component's own
		/// ChannelCount.
		/// </summary>
		public int ChannelCount => _cmpIo is null
			? (_elemIo.ChannelCountInput > _elemIo.ChannelCountOutput ? _elemIo.ChannelCountInput : _elemIo.ChannelCountOutput)
			: (_cmpIo.ChannelCountInput > _cmpIo.ChannelCount ? _cmpIo.ChannelCountInput : _cmpIo.ChannelCount);

		public int ByteSizeChannel => _cmpIo?.ByteSizeChannel ?? _elemIo.ByteSizeChannel;

		public string GroupName {
			get {
				// When the element's owner is a component, the label shows owner caption, device,
				// slot and subslot. Otherwise it is built from the component, or from the bare
				// element, or falls back to a placeholder text.
				if (!(_elemIo?.ItemOwner is VPComponent itemOwner))
					return _cmpIo != null
						? $@"{_cmpIo.Caption} [Device: {_cmpIo.ItemOwner.Name}, Slot: {_cmpIo.SlotNumber}, Rack: {_cmpIo.RackNumber}]"
						: _elemIo != null
							? $@"{_elemIo.ItemData.Configurations.Name} [Device: {_elemIo.ItemOwner.Name}, Slot: {_elemIo.ChildSlot}]"
							: "DEFINE GROUP!!!";
				return $@"{itemOwner.Caption} [Device: {itemOwner.ItemOwner.Name}, Slot: {itemOwner.SlotNumber}, Subslot: {_elemIo.ChildSlot}]";
			}
		}

		protected int VarClass => _elemIo?.VarClass ?? _cmpIo.VarClass;
		public IEnumerable<VPS7HardwareVariable> VariableDefinitions => VPHardwareVariablesTemplateFactory.LoadVariablesDefinition(BusComponentType, VarClass);

		public string VariablesPraefix { get; set; }
		public string AddressPraefix { get; set; }

		public EVPS7VariableOperandType OperandType { get; set; }

		public uint BitSize { get; set; }
		public uint StartAddress { get; set; }

		public string NamePostfix {

			get {
				IVPComponent accessor;
				// The hash XORed with the slot numbers is reduced modulo 997, giving "0" to "996".
				// For example, hash 1000, slot 2 and subslot 1 give 1003, which leaves "6".
				// Without an element owner or a component, the suffix is empty.
				return _elemIo?.ItemOwner is IVPComponent hardwareComponent
					? (Math.Abs(((object) hardwareComponent).GetHashCode() ^ hardwareComponent.SlotNumber ^ _elemIo.ChildSlot) % 997).ToString(CultureInfo.InvariantCulture)
					: (accessor = _cmpIo) is null
						? string.Empty
						: (Math.Abs(accessor.GetHashCode() ^ accessor.RackNumber ^ accessor.SlotNumber) % 997).ToString(CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// A component reports its own flag. An element counts as having input if either its bit
		/// size or its byte size is nonzero.
		/// </summary>
		public bool HasInput => _cmpIo?.HasInput ?? ((_elemIo.BitSizeInput != 0) || (_elemIo.ByteSizeInput != 0));
		public bool HasOutput => _cmpIo?.HasOutput ?? ((_elemIo.BitSizeOutput != 0) || (_elemIo.ByteSizeOutput != 0));
		public bool IsAnalogComponent => (BusComponentType == EVPBusComponentType.AIType) ||
										 (BusComponentType == EVPBusComponentType.AOType) ||
										 (BusComponentType == EVPBusComponentType.TCType);
		public bool IsDigitalComponent => (BusComponentType == EVPBusComponentType.DIType) ||
										 (BusComponentType == EVPBusComponentType.DOType) ||
										 (BusComponentType == EVPBusComponentType.CPType) ||
										 (BusComponentType == EVPBusComponentType.PNAIType) ||
										 (BusComponentType == EVPBusComponentType.PNDIType);

		/// <summary>
		/// A digital input component yields prefix "DI", address prefix "E" and operand Input. An
		/// analog output yields "AO" and "A". A type in neither group gets only "I" or "O".
		/// </summary>
		public void GenerateTemplate(bool isInput) {
			VariablesPraefix = string.Empty;
			AddressPraefix = string.Empty;
			if (IsDigitalComponent) {
				VariablesPraefix += "D";
			}

			if (IsAnalogComponent) {
				VariablesPraefix += "A";
			}

			if (isInput) {
				VariablesPraefix += "I";
				AddressPraefix = "E";
				OperandType = EVPS7VariableOperandType.Input;
			}
			else {
				VariablesPraefix += "O";
				AddressPraefix = "A";
				OperandType = EVPS7VariableOperandType.Output;
			}
		}
	}
}
