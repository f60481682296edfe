/*
 * Keeps the hardware configuration of an S7 CPU as a tree element whose sub-items are system data
 * blocks (SDBs), and ties it to the compiler, address, connection and command services. Init
 * registers with the compiler manager, checks the blocks through the SDB manager and builds
 * variable and parameter configurations for the owner device's bus components. Load rebuilds
 * blocks from binary images stored under item data keys that start with "sdb". Save compiles and
 * writes each block's stream back under its block name, with a one-byte placeholder for keys whose
 * block no longer exists. The address manager is created lazily on the first component or
 * process-image call: the configuration gets its own when it belongs to a CPU, or shares the one
 * of a fieldbus master CPU. The export methods pack download objects or raw block streams into WLD
 * files.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using Microsoft.Win32;
using Pelnolia.S7System.CompilerManagement.Arguments;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Block;
using Pelnolia.S7System.S7Configuration.Data;
using Pelnolia.S7System.S7Configuration.Interfaces;
using Pelnolia.S7System.S7Configuration.Language;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Pelnolia.S7System.S7Connections;
using Pelnolia.S7System.S7VariableTable;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Consistency;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPConnections;
using Pelnolia.VPSystem.VPObjects.VPCollections;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPElements.HwConfig;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Constants;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Communication;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPManagement.OutputManagement;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;
using Pelnolia.S7System.Extension;
using static Pelnolia.VPSystem.VPManagement.VPBindingManager;
using Constants = Pelnolia.VPSystem.VPTypes.Constants;
using EVPValueType = Pelnolia.VPSystem.VPManagement.VPDataConvertFunction.EVPValueType;

namespace Pelnolia.S7System.S7Configuration.Implementations {
	public class VPS7HardwareConfiguration : VPElement, IVPIElemS7HardwareConfiguration, IVPS7CompilerOwner, IVPS7DisassemblerOwner, IVPMultiThreaded, IVPS7HardwareProjectConsistencyEngineContext, IVPCommandExecuter {
		#region Properties

		/// <summary>
		/// Stays null until InitializeAddressManager finds a CPU, either the owner itself or a
		/// fieldbus master; every caller checks for null after trying to initialize it.
		/// </summary>
		private VPAdressManager _adressManager;

		public IVPAddressManager AddressManager {
			get {
				return _adressManager;
			}
		}

		private bool _isDisposed;
		private IVPCommands _commands;
		private VPDevice _ownerDevice;

		public IVPSdbManager SdbManager { get; set; }

		public virtual IVPDeviceConnectionManager ConnectionManager { get; }

		/// <summary>
		/// Looks up the first sub-item block whose header block number matches; returns null when
		/// no block has that number, so callers that chain on it need a null check.
		/// </summary>
		public IVPS7SystemDataBlock this[ushort blockNumber] {
			get {
				return SystemDataBlocks.FirstOrDefault(block => block.Header.BlockNumber == blockNumber);
			}
		}

		/// <summary>
		/// Only sub-items of type VPS7SystemDataBlock count as blocks, and they are returned in
		/// SubItems order, which AddSystemDataBlock keeps sorted by block number.
		/// </summary>
		public IEnumerable<IVPS7SystemDataBlock> SystemDataBlocks {
			get {
				return SubItems.Where(item => item is VPS7SystemDataBlock).Select(item => item as VPS7SystemDataBlock);
			}
		}

		public IVPOutputController OutputController {
			get {
				// With no output controller registered, null is returned, and every caller uses a
				// null check before adding or clearing entries.
				if (Instance.OutputManager.Controllers.Count == 0) {
					return null;
				}
				return Instance.OutputManager.Controllers[Constants.SVPOutputControllerIds.HardwareConfigController];
			}
		}

		public IEnumerable<IVPS7HardwareConfigurationElement> ConfigurationElements {
			get {
				return SubItems.OfType<IVPS7HardwareConfigurationElement>();
			}
		}

		#endregion

		#region Constructor/destructor

		/// <summary>
		/// Registers the creators for system data blocks 0000, 0001, 0003, 0004 and 0007 before
		/// this element's own creator. The return value reflects only the registration of this
		/// element's creator.
		/// </summary>
		public static bool RegisterCreator() {
			VPS7SystemDataBlock0000.RegisterCreator();
			VPS7SystemDataBlock0001.RegisterCreator();
			VPS7SystemDataBlock0003.RegisterCreator();
			VPS7SystemDataBlock0004.RegisterCreator();
			VPS7SystemDataBlock0007.RegisterCreator();			
			return VPElementFactory.Instance.RegisterCreator(new VPS7HardwareConfigurationProjectCreator());
		}

		private sealed class VPS7HardwareConfigurationProjectCreator : VPElementFactoryCreator {
			/// <summary>
			/// Builds a configuration only for item data with class "element" and type
			/// "s7HardwareProject"; any other data, or null data, gives null.
			/// </summary>
			public override VPElement Create(IVPItemOwner ownerDevice, IVPItemDataObject data, IVPProject ownerProject) {
				if (data == null) {
					return null;
				}
				if (data.ItemClass.Value == "element" && data.ItemType.Value == "s7HardwareProject") {
					return new VPS7HardwareConfiguration(ownerDevice, data, ownerProject);
				}
				return null;
			}
		}

		/// <summary>
		/// The connection manager is built for the owner's owner taken as a device; if that owner
		/// is not an IVPDevice, null is passed in.
		/// </summary>
		protected VPS7HardwareConfiguration(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
			: base(owner, data, ownerProject) {
			ConnectionManager = new VPDeviceConnectionManager(ItemOwner.ItemOwner as IVPDevice);
			Initialize();
		}

		/// <summary>
		/// Same as the protected constructor, but the caller supplies the connection manager.
		/// </summary>
		private VPS7HardwareConfiguration(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject, IVPDeviceConnectionManager deviceManager)
			: base(owner, data, ownerProject) {
			ConnectionManager = deviceManager;
			Initialize();
		}

		/// <summary>
		/// The flag is set before OnDispose runs, so on this path OnDispose skips unregistering the
		/// commands and only leaves the compile manager.
		/// </summary>
		~VPS7HardwareConfiguration() {
			_isDisposed = true;
			OnDispose();
		}

		/// <summary>
		/// The SDB manager gets a back reference to this configuration so it can reach the block
		/// list. Commands are registered here and unregistered once in OnDispose.
		/// </summary>
		private void Initialize() {
			SdbManager = new VPSdbManager {
				HardwareConfiguration = this
			};
			Instance.ModelViewManager.CommandManager.RegisterCommands(this);
		}

		/// <summary>
		/// Two cases. If the owner is a CPU component, one manager is created (only once) and bound
		/// to the owner's owner taken as a CPU device. Otherwise the owner's first fieldbus slave
		/// element is followed to its master; if that master sits in a VPCpu300Device, the manager
		/// of that CPU's first PLC's hardware configuration is shared. In every other case the
		/// field stays as it was.
		/// </summary>
		private void InitializeAddressManager() {
			if (ItemOwner is VPComponentCpu) {
				var cpu = ItemOwner.ItemOwner as IVPCpuDevice;
				if (cpu != null) {
					if (_adressManager == null) {
						_adressManager = new VPAdressManager();
					}
					_adressManager.CpuDevice = cpu;
				}
			} else {
				var cmp = ItemOwner as VPComponent;
				if (cmp != null) {
					// Each step of the chain is null-conditional, so a component without a slave
					// element, or a slave with no master, leaves master as null and skips the
					// sharing.
					IVPIElemFieldbusMaster master = (cmp.Elements.FirstOrDefault(e => e is IElemFieldbusSlave) as IElemFieldbusSlave)?.FieldbusConfiguration?.MasterElement;
					if (master?.ItemOwner.ItemOwner is VPCpu300Device masterCpu) {
						_adressManager = (VPAdressManager)masterCpu.Plcs.ElementAt(0).S7HardwareConfigurationProject.AddressManager;
					}
				}
			}
		}

		/// <summary>
		/// Registration needs both the compiler manager and the compiler configuration node. If
		/// either is missing, one message goes to the output and nothing is registered.
		/// </summary>
		private void RegisterCompilerInterface() {
			if (CompileManager == null) {
				OnNotifyMessage(this, new VPSystemException(this, "::Constructor", "Register to compiler function interface failed - The compiler manager is not registred!"));
				return;
			}
			if (!Instance.ConfigurationManager.IsRegistered(Constants.SVPConfigurationConstants.SystemConfigCompilerControllerId)) {
				OnNotifyMessage(this, new VPSystemException(this, "::Constructor", "S7 configuration compiler controller is not registered"));
				return;
			}
			IVPConfiguration compileRootNode = Instance.ConfigurationManager[Constants.SVPConfigurationConstants.SystemConfigCompilerControllerId];
			IEnumerable<IVPConfigurationNode> conundrumCompilerControllers = compileRootNode.GetCompilerControllersByBaseType("configuration");
			// Each compiler controller of base type "configuration" is registered on its own; a
			// failed registration is reported and the loop goes on with the rest.
			foreach (IVPConfigurationNode compilerController in conundrumCompilerControllers) {
				if (!CompileManager.Register(this, compilerController)) {
					OnNotifyMessage(this, new VPSystemException(this, "::Constructor", "Registering of compiler controller " + compilerController.Name + " interface failed"));
				}
			}
		}

		#endregion

		#region Main methodes

		/// <summary>
		/// The steps run in order. The compiler interface is registered, each configuration element
		/// is initialized, and the SDB configuration is checked; a failed check returns false
		/// before any device setup. For a CPU owner, the technical parameters are then loaded and
		/// the device short info is written into SDB 0, group 21, parameter 1. Last, the variable
		/// and parameter configurations are built.
		/// </summary>
		public bool Init() {
			// Later setup steps use this device; SetupDevicesVariablesAndParameterConfiguration
			// reads its Components without a null check.
			_ownerDevice = ItemOwner.ItemOwner as VPDevice;

			RegisterCompilerInterface();
			//register all configuration interfaces
			foreach (IVPS7HardwareConfigurationElement element in ConfigurationElements) {
				element.Init();
			}

			if (!InitializeSdbManager()) {
				return false;
			}

			if (_ownerDevice != null && ItemOwner is ICmpCpu) {
				var cpu = ItemOwner as ICmpCpu;
				cpu.TechnicalParameters = VPCpuParameterFactory.LoadParameterDefinition(cpu);
				ChangeParameter(0, 21, 1, _ownerDevice.ShortInfo);
			}

			SetupDevicesVariablesAndParameterConfiguration();
			return true;
		}

		private bool InitializeSdbManager() {
			return SdbManager.CheckConfiguration(true);
		}

		/// <summary>
		/// Gives the address manager one more chance to initialize, then does nothing if it is
		/// still null.
		/// </summary>
		public void InitProcessImage(IVPDevice device) {
			if (AddressManager == null) {
				InitializeAddressManager();
			}
			AddressManager?.InitProcessImages(device);
		}
		public void RemoveProcessImage(IVPDevice device) {
			if (AddressManager == null) {
				InitializeAddressManager();
			}
			AddressManager?.RemoveProcessImages(device);
		}

		/// <summary>
		/// The SDB manager check runs first; a failed check stops the load before any stored data
		/// is read.
		/// </summary>
		public bool Load() {
			if (!InitializeSdbManager()) {
				VPLoggingFunctions.Error(this, "Invalid Address configuration, abort");
				return false;
			}
			foreach (var data in ItemData.Configurations.Data) {
				// A key such as "sdb3" gives the number 3, which is parsed from the text after the
				// prefix and used through the indexer to find the existing block.
				if (data.Key.Substring(0, 3) == "sdb") {
					var sdbNo = int.Parse(data.Key.Substring(3, data.Key.Length - 3));
					var sdbObj = this[(ushort)sdbNo];
					var blockBinary = (byte[])data.Value.GetValueInstance("v_value").Value;
					// Images of one byte or less are skipped. Save writes a one-byte array for
					// keys whose block was removed, so those keys do not bring the block back.
					if (blockBinary != null && blockBinary.Length > 1) {
						if (sdbObj != null) {
							sdbObj.SetStreams(blockBinary);
							sdbObj.Load();
						} else {
							// A stored image with no matching block becomes a new block made by
							// the factory from the binary and added through the SDB manager.
							S7Block.S7Block loadSdb = VPS7SystemDataBlockFactory.CreateBlock(blockBinary);
							if (loadSdb != null) {
								((VPSdbManager)SdbManager).AppendNewSystemDataBlock((IVPS7SystemDataBlock)loadSdb);
							}
						}
					}
				}
			}	
			// Variables are registered only when Init has set the owner device. The connection
			// setup is then loaded from the same configuration data in every case.
			if (_ownerDevice != null) {
				RegisterVariablesConfigurationInProject();
			}
			//Load configuration connections setup
			ConnectionManager.Load(ItemData.Configurations);
			return true;
		}

		/// <summary>
		/// Owners that are not CPU components return true without compiling or saving anything,
		/// including the connections.
		/// </summary>
		public bool Save() {
			//verify Owner type ICmpCpu
			if (!(ItemOwner is ICmpCpu)) {
				return true;
			}

			//Compile configuration
			var isCompiled = Compile(true);
			// Blocks are written only after a successful compile. Each block's stream is stored
			// under its BlockName as raw data.
			if (isCompiled) {
				foreach (IVPS7SystemDataBlock block in SystemDataBlocks) {
					block.Save();
					ItemData.Configurations.SetValue(block.BlockName, "value", block.Stream, EVPValueType.RawData);
				}
				// Any "sdb" key that no current block uses, such as a key left by a block that was
				// removed, is overwritten with a single zero byte; Load skips such images.
				foreach (var data in ItemData.Configurations.Data.Where(data => data.Key.Substring(0, 3) == "sdb").Where(data => SystemDataBlocks.All(sdb => sdb.BlockName != data.Key))) {
					ItemData.Configurations.SetValue(data.Key, "value", new byte[1], EVPValueType.RawData);
				}
			}
			// The connection manager is saved whatever the compile result was, but the method
			// still returns false when compiling failed.
			ConnectionManager.Save(ItemData.Configurations);
			return isCompiled;
		}

		public bool Download() {
			return true;
		}

		public bool Upload() {
			return true;
		}

		public bool Export() {
			return true;
		}

		public bool Import() {
			return true;
		}

		/// <summary>
		/// Compares the system data blocks with those of the other configuration by block number;
		/// the messages go to each block's compare information.
		/// </summary>
		public bool Compare(IElementConfiguration config) {
			// Any other configuration type compares as unequal. A block missing on the other side
			// is passed to the comparer as null, and a different block count also gives false.
			if (!(config is VPS7HardwareConfiguration other)) {
				return false;
			}
			var result = SystemDataBlocks.Count() == other.SystemDataBlocks.Count();
			foreach (var block in SystemDataBlocks.OfType<VPS7SystemDataBlock>()) {
				result &= global::Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockComparers.VPComparerFactory.CompareSystemDataBlock(block, other[block.Header.BlockNumber]);
			}
			return result;
		}

		/// <summary>
		/// The work runs as an attached background task, so the method returns before any file is
		/// written. A directory that does not exist means no files are written.
		/// </summary>
		public void Save(string savePath) {
			this.StartAttachedTask(() => {
				try {
					if (!Directory.Exists(savePath)) {
						return;
					}
					foreach (IVPS7SystemDataBlock block in SystemDataBlocks) {
						var file = block.CreateBinaryStream();
						if (Directory.Exists(savePath) && file != null) {
							// Each block is locked while its file is written. Files are named
							// savePath plus a backslash plus the block's FileName.
							lock (block) {
								using (FileStream fs = File.Create(savePath + @"\" + block.FileName)) {
									fs.Write(file, 0, file.Length);
								}
							}
						}
					}
				} catch (System.Exception ex) {
					// Errors are posted to the output through the application dispatcher, and only
					// when an output controller exists.
					if (OutputController != null) {
						VPApplicationDispatcherContainer.BackgroundActionAsync(() => OutputController.AddEntry(new VPSystemException(this, "::Save", ex)));
					}
				}
			});
		}

		/// <summary>
		/// Saves first, then exchanges each exchangeable sub-item in order and returns false at the
		/// first one that fails.
		/// </summary>
		public bool Exchange() {
			bool retval = Save();
			foreach (IVPExchangeable item in SubItems.OfType<IVPExchangeable>()) {
				retval = item.Exchange();
				if (!retval) {
					return false;
				}
			}
			return retval;
		}

		#endregion

		#region Command interface members

		/// <summary>
		/// Returns the first command whose identifier is marked as the main command, or null when
		/// no command is marked.
		/// </summary>
		public IVPCommand MainCommand {
			get {
				return Commands.FirstOrDefault(cmd => cmd.Identifier.IsMainCommand);
			}
		}

		public IVPCommands Commands {
			get {
				// Commands are generated by the command factory on first access and cached in the
				// field for later calls.
				return _commands ?? (_commands = Instance.ModelViewManager.CommandManager.Factory.GenerateCommands(this));
			}
		}

		public bool CanExecuteCommand(IVPCommand command, object parameter) {
			return true;
		}

		/// <summary>
		/// The "saveConfiguration" command compiles with recompile set. Every other command goes to
		/// the event manager, when one exists, as an item action.
		/// </summary>
		public void ExecuteCommand(IVPCommand command, object parameter) {
			if (command == null) {
				return;
			}
			string cmdId = command.Identifier.Name;
			if (cmdId == "saveConfiguration") {
				Compile(true);
			} else {
				if (Instance.ModelViewManager.EventManager != null) {
					Instance.ModelViewManager.EventManager.OnItemAction(this, command);
				}
			}
		}

		#endregion

		#region Component add/remove item

		/// <summary>
		/// Addresses are calculated only when the address manager and its CPU device are both
		/// known; a second initialize attempt covers a manager that exists but has no CPU yet.
		/// Components that are not ICmpIo stop after the address step.
		/// </summary>
		public void AddComponent(IVPBusComponent busComponent) {
			if (AddressManager == null) {
				InitializeAddressManager();
			}
			if (AddressManager != null) {
				if (AddressManager.CpuDevice == null) {
					InitializeAddressManager();
				}
				if (AddressManager.CpuDevice != null) {
					AddressManager.CalcAddresses(busComponent);
				}
			}
			var ownerCmp = busComponent as ICmpIo;
			if (ownerCmp == null) {
				return;
			}
			var parElement = ownerCmp.ElemParameter;
			if (parElement != null) {
				// Parameter and variable configurations are created only when missing, so adding a
				// component a second time keeps its existing ones.
				if (parElement.ParameterConfiguration == null) {
					parElement.ParameterConfiguration = new VPS7ParameterConfiguration(parElement as VPElement);
					parElement.ParameterConfiguration.Init();
				}
			}
			var varElement = ownerCmp.ElemVariables;
			if (varElement != null) {
				if (varElement.VariablesConfiguration == null) {
					varElement.VariablesConfiguration = new S7VariablesConfiguration(varElement as VPElement);
					// A component with an external variables definition gets an empty variables
					// configuration, because Init is not called for it.
					if (!ownerCmp.HasExternalVariablesDefinition) {
						varElement.VariablesConfiguration.Init();
					}
				}
			}
			// Raises the component change notification once both configurations are in place.
			ownerCmp.OnChangeComponent();
		}

		/// <summary>
		/// Addresses are removed only when a CPU is bound to the address manager; without one the
		/// call does nothing.
		/// </summary>
		public void RemoveComponent(IVPBusComponent busComponent) {
			if (AddressManager == null) {
				InitializeAddressManager();
			}
			if (AddressManager?.CpuDevice != null) {
				AddressManager.RemoveAddresses(busComponent, null, true);
			}
		}

		/// <summary>
		/// Removes only the submodule's addresses of the given access type, under the same CPU
		/// condition as RemoveComponent.
		/// </summary>
		public void RemoveSubmodule(VPElement submodule, EVPAccessType accessType) {
			if (AddressManager == null) {
				InitializeAddressManager();
			}
			if (AddressManager?.CpuDevice != null) {
				AddressManager.RemoveAddressesByType(submodule, accessType);
			}
		}

		#endregion

		#region IVPS7CompilerOwner implementation

		IEnumerable<S7Block.S7Block> IVPS7CompilerOwner.Blocks {
			get {
				return Blocks;
			}
		}

		/// <summary>
		/// The compiler's view of the blocks: each system data block cast to S7Block.
		/// </summary>
		protected IEnumerable<S7Block.S7Block> Blocks {
			get {
				return SystemDataBlocks.Select(systemDataBlock => systemDataBlock as S7Block.S7Block);
			}
		}

		S7Block.S7Block IVPS7CompilerOwner.ImportSystemBlock(EVPBlockTypes blockType, int blockinstance, IVPCodeUnits targetFolder) {
			return ImportSystemBlock(blockType, blockinstance, targetFolder);
		}

		protected S7Block.S7Block ImportSystemBlock(EVPBlockTypes blockType, int blockinstance, IVPCodeUnits targetFolder) {
			return null;
		}

		public S7Block.S7Block ImportIecFunction(ushort blockinstance) {
			return null;
		}

		/// <summary>
		/// Stamping the identifier with this configuration lets Compile clear exactly these entries
		/// with ClearOutput before the next run.
		/// </summary>
		public void OnNotifyMessage(object sender, IVPException error) {
			error.Identifier = this;
			OutputController?.AddEntry(error as IVPOutputEntry);
		}

		public bool IecListGenerationRequired {
			get {
				return false;
			}
			set {
				
			}
		}

		public bool SymbolGenerationRequired {
			get {
				return false;
			}
			set {
				
			}
		}

		public void InitializeIecLibraryCache() {
		}

		/// <summary>
		/// Matches on both block type and block number; returns null when no block matches.
		/// </summary>
		public byte[] GetBlockBinary(EVPBlockTypes blockType, int blockinstance) {
			return this.SystemDataBlocks.FirstOrDefault(block => block.Header.BlockType == blockType && block.Header.BlockNumber == blockinstance)?.Stream;
		}

		public IVPCompilerManagerS7System CompileManager {
			get {
				// Null unless a compiler manager holder exists and has the system compiler manager
				// registered, so RegisterCompilerInterface and Compile both check for null before
				// using it.
				if ((Instance.CompilerManagerHolder != null) && (Instance.CompilerManagerHolder.IsRegistered(VPCompilerConstants.SystemCompilerManagerId))) {
					return Instance.CompilerManagerHolder[VPCompilerConstants.SystemCompilerManagerId] as IVPCompilerManagerS7System;
				}
				return null;
			}
		}

		public IVPCompilerManagerS7System GetManagerByCompileController(IVPCompiler compilerController) {
			return CompileManager;
		}

		public EVPCompilerArea ContextArea {
			get {
				return EVPCompilerArea.System;
			}
		}

		/// <summary>
		/// A null list applies the flag to all download objects and blocks. A list such as [0, 1]
		/// applies it only to SDB objects whose TypeIdentifier is 0 or 1.
		/// </summary>
		public void SetIsCompileRequired(bool flag, List<int> sdbs = null) {
			if (sdbs == null) {
				DownloadObjects.ForEach(p => p.IsCompileRequired = flag);
				Blocks.ForEach(p => p.IsCompileRequired = flag);
			} else {
				DownloadObjects.Where(r => r.ModelObject is IVPS7SystemDataBlock && sdbs.Contains(((IVPS7SystemDataBlock)r.ModelObject).TypeIdentifier)).ForEach(p => p.IsCompileRequired = flag);
				Blocks.Where(r => r is IVPS7SystemDataBlock && sdbs.Contains(((IVPS7SystemDataBlock)r).TypeIdentifier)).ForEach(p => p.IsCompileRequired = flag);
			}
		}

		/// <summary>
		/// Owners that are not CPU components count as compiled and return true.
		/// </summary>
		public bool Compile(bool isRecompile) {
			VPComponentCpu cpu = ItemOwner as VPComponentCpu;
			if (cpu == null) {
				return true;
			}
			VPLoggingFunctions.Write(this, VPS7SystemConfigurationLanguageManager.Instance.GetText(22006003), VPLogCategory.Message);
			// Clears only the output entries stamped with this configuration by OnNotifyMessage.
			OutputController?.ClearOutput(clr => Equals(clr.Identifier, this));
			if (CompileManager != null) {
				try {
					SetSdb0Ob6XSettings(cpu);
					// With a compiler manager, the OB 6x settings are written into SDB 0 before
					// the check, so they are part of what gets compiled. Each block is then
					// compiled in list order, and the first failure returns false.
					if (SdbManager.CheckConfiguration(isRecompile)) {
						foreach (VPCompilerCompileArguments compilerArguments in SystemDataBlocks.Select(sdb => new VPCompilerCompileArguments(sdb as S7Block.S7Block, false))) {
							if (!CompileManager.Call(compilerArguments)) {
								VPLoggingFunctions.Write(this, VPS7SystemConfigurationLanguageManager.Instance.GetText(22006005), VPLogCategory.Error);
								return false;
							}
						}
						// After all blocks compile, the CPU component is notified and each block's
						// binary stream is rebuilt; Save and GetBlockBinary read those streams.
						cpu.OnChangeComponent();
						VPLoggingFunctions.Write(this, VPS7SystemConfigurationLanguageManager.Instance.GetText(22006004), VPLogCategory.Message);
						foreach (IVPS7SystemDataBlock block in SystemDataBlocks) {
							block.CreateBinaryStream();	
						}
						return true;
					}
					// A failed configuration check logs this error and reaches the final message
					// and the false return.
					VPLoggingFunctions.Error(this, "Invalid Address configuration, abort");
				} catch (System.Exception ex) {
					VPLoggingFunctions.Write(this, VPS7SystemConfigurationLanguageManager.Instance.GetText(22007170) + @" " + Environment.NewLine + @" " + ex.Message + @" " + Environment.NewLine + @" " + ex.StackTrace, VPLogCategory.Error);
					return false;
				}
			} else {
				try {
					// Without a compiler manager, only the configuration is checked and the
					// streams are rebuilt. Exceptions here are ignored and the method reaches the
					// final false return.
					if (!SdbManager.CheckConfiguration(false)) {
						VPLoggingFunctions.Error(this, "Invalid Address configuration, abort");
						return false;
					}
					foreach (IVPS7SystemDataBlock block in SystemDataBlocks) {
						block.CreateBinaryStream();
					}
				} catch (System.Exception) {
				}
			}
			VPLoggingFunctions.Write(this, VPS7SystemConfigurationLanguageManager.Instance.GetText(22006005), VPLogCategory.Message);
			return false;
		}

		/// <summary>
		/// First throws when no SDB 0 block exists. The CPU's IO system number is written into the
		/// second parameter of group 26. Groups 26, 27 and 241 are ignored when OB 6x is inactive
		/// and kept when it is active.
		/// </summary>
		private void SetSdb0Ob6XSettings(VPComponentCpu cpu) {
			var cpuSdb = SystemDataBlocks.First(s => s.Identifier == (int)EVPS7SdbIdentifiers.Sdb0000);
			cpuSdb.ParameterBlock[26].Parameters.ElementAt(1).ValueAsString = cpu.Ob61Settings.IoSystemNumber.ToString();
			cpuSdb.ParameterBlock.ParameterGroups
				.Where(b => b.GroupIdentifier == 26
							|| b.GroupIdentifier == 27
							|| b.GroupIdentifier == 241)
				.ForEach(g => g.IgnoreGroup = !cpu.Ob61Settings.IsOb6XActive);

		}

		public bool OnBeforeCompile(bool isRecompile) {
			return true;
		}

		public bool OnAfterCompile(bool isRecompile) {
			// Tells observers after every compile, whatever the result, by raising OpenedElement.
			UpdateObservers(EVPObjectAction.OpenedElement);
			return true;
		}

		/// <summary>
		/// A lazy depth-first walk: each sub-item is yielded if it is a consistency member, and
		/// then its own sub-items at any depth are walked before the next sibling.
		/// </summary>
		public IEnumerable<IVPConsistencyMember> ConsistencyMembers {
			get {
				foreach (VPItem subItem in SubItems) {
					var element = subItem as IVPConsistencyMember;
					if (element != null) {
						yield return element;
					}
					foreach (var railElement in IterateConsistencyMembers(subItem)) {
						yield return railElement;
					}
				}
			}
		}

		/// <summary>
		/// Recursive helper for ConsistencyMembers that walks one subtree in the same pre-order.
		/// </summary>
		private static IEnumerable<IVPConsistencyMember> IterateConsistencyMembers(IVPItem parentItem) {
			foreach (VPItem subItem in parentItem.SubItems) {
				var element = subItem as IVPConsistencyMember;
				if (element != null) {
					yield return element;
				}
				foreach (var railElement in IterateConsistencyMembers(subItem)) {
					yield return railElement;
				}
			}
		}

		public IVPConsistencyEngine ConsistencyEngine { get; private set; }

		IVPS7HardwareProjectConsistencyEngine IVPS7HardwareProjectConsistencyEngineContext.ConsistencyEngineEnvironment {
			get {
				return ConsistencyEngine as IVPS7HardwareProjectConsistencyEngine;
			}
		}

		IEnumerable<T> IVPConsistencyEngineContext.GetConsistencyMembers<T>() {
			return ConsistencyMembers.OfType<T>();
		}

		/// <summary>
		/// Flushes the source's pending message entry to the output, if it has one; a null source
		/// is ignored.
		/// </summary>
		public void ReportConsistenceMessage(IVPConsistencyMember source) {
			if (source != null) {
				source.ConsistencyProvider.MessageOutputEntryInternal?.Flush();
			}
		}

		#endregion

		#region Disposing logic

		/// <summary>
		/// Leaves the compiler manager only if this configuration is registered with it. The flag
		/// makes sure commands are unregistered at most once across repeated calls.
		/// </summary>
		protected override void OnDispose() {
			if ((CompileManager != null) && (CompileManager.IsRegistered(this))) {
				CompileManager.Unregister(this);
			}
			if (!_isDisposed) {
				_isDisposed = true;
				Instance.ModelViewManager.CommandManager.UnregisterCommands(this);
			}
			base.OnDispose();
		}

		#endregion			
		#region Parameter extension

		/// <summary>
		/// Walks block, group and parameter through the indexers with null checks, so a missing
		/// level at any step gives null.
		/// </summary>
		public IVPS7HardwareConfigurationValue GetParameter(ushort sdbNumber, ushort groupNumber, ushort paramNumber) {
			return this[sdbNumber]?[groupNumber]?[paramNumber] as VPS7Parameter;
		}

		/// <summary>
		/// Only a value that resolves to a VPS7Parameter is changed; the string is set through
		/// ValueAsString.
		/// </summary>
		public void ChangeParameter(ushort sdbIdentifier, ushort groupIdentifier, ushort parameterIdentifer, string value) {
			var parameter = this[sdbIdentifier][groupIdentifier][parameterIdentifer] as VPS7Parameter;
			if (parameter != null) {
				parameter.ValueAsString = value;
			}
		}
		/// <summary>
		/// Add new system block
		/// </summary>
		public void AddSystemDataBlock(IVPS7SystemDataBlock newSdb) {
			// Blocks with an identifier of 2003 or more are appended without ordering.
			if (newSdb.Identifier >= 2003) {
				SubItems.Add(newSdb as VPItem);
				return;
			}
			// Other blocks are inserted before the first block with a larger number, which keeps
			// SubItems sorted. With blocks 0, 1, 4, a new block 3 goes before 4; a new block 9 is
			// appended at the end.
			var smallerSdb = SystemDataBlocks.FirstOrDefault(sdb => sdb.Header.BlockNumber > newSdb.Header.BlockNumber);

			if (smallerSdb != null) {
				SubItems.Insert(SubItems.IndexOf(smallerSdb as VPItem), newSdb as VPItem);
			} else {
				SubItems.Add(newSdb as VPItem);
			}
		}

		/// <summary>
		/// A null block is ignored; otherwise the block is removed from the sub-items, and so from
		/// SystemDataBlocks.
		/// </summary>
		public void RemoveSystemDataBlock(IVPS7SystemDataBlock sdb) {
			if (sdb == null) {
				return;
			}
			SubItems.Remove(sdb as VPItem);
		}

		#endregion

		#region Download

		public IEnumerable<IVPDownloadObject> DownloadObjects {
			get {
				return GetDownloadObjects();
			}
			set {
				
			}
		}

		/// <summary>
		/// Only downloadable blocks are used, and SDB 0 is moved behind all the others. With blocks
		/// 0, 1, 4 the order is 1, 4, 0. Every enumeration builds new download objects from the
		/// current block state.
		/// </summary>
		private IEnumerable<IVPDownloadObject> GetDownloadObjects() {
			var standardSdBlocks = SystemDataBlocks.Where(block => ((VPS7SystemDataBlock)block).IsDownloadable).ToList();

			var tmpSdBlocks= standardSdBlocks.Where(block => block.TypeIdentifier != (int)EVPS7SdbIdentifiers.Sdb0000).ToList();

			var sdb0 = standardSdBlocks.FirstOrDefault(block => block.TypeIdentifier == (int)EVPS7SdbIdentifiers.Sdb0000);

			if (sdb0 != null) {
				tmpSdBlocks.Add(sdb0);
			}

			foreach (IVPS7SystemDataBlock block in tmpSdBlocks) {
				// The file name is the parsed block type followed by the block number. The stream,
				// download selection and compile flag are copied from the block at the time of
				// enumeration.
				yield return new VPDownloadObject {
					FileLocation = EVPFileLocations.Device,
					FileType = EVPFileTypes.Wld,
					FileName = $"{S7BlockTypes.Parse(block.Header.BlockType)}{block.Header.BlockNumber}",
					FilePath = String.Empty,
					Stream = block.Stream,
					ModelObject = block,
					IsDownloadCheck = block.IsSelectedForDownload,
					IsCompileRequired = block.IsCompileRequired
				};
			}

		}

		#endregion

		#region export 

		/// <summary>
		/// Step 7 program blocks come first, followed by this configuration's blocks. The user is
		/// asked before exporting anything that still needs a compile, and a path is asked for when
		/// none is given; cancelling either stops the export.
		/// </summary>
		public void ExportDeviceToWldFile(string path, bool withDialogResult = false) {
			var downloadObjects = new List<IVPDownloadObject>();
			var step7Blocks = GetStep7ProgramBlocks();
			if (step7Blocks != null) {
				downloadObjects.AddRange(step7Blocks);
			}
			downloadObjects.AddRange(DownloadObjects);
			if (!ValidateDownloadObjects(downloadObjects)) {
				return;
			}
			path = CheckWldPath(path);
			if (String.IsNullOrEmpty(path)) {
				return;
			}
			// The active project is compiled again without recompile just before writing, so the
			// file holds the blocks' state after that compile.
			Instance.ModelViewManager.ProjectManager.ProjectSolution.ActiveProject.Compile(false);
			// The progress and result dialogs appear only when withDialogResult is set; the
			// success dialog appears only when the file was written.
			if (withDialogResult) {
				VPDialogProviderFactory.ShowProgress(ProgressAnimationColor.Blue, VPS7SystemConfigurationLanguageManager.Instance.GetText(22006142), 16);
			}
			var success = WriteWldFile(path, downloadObjects);
			if (withDialogResult) {
				VPDialogProviderFactory.HideProgress();
				if (success) {
					VPDialogProviderFactory.ShowUserRequestDialog(string.Empty, VPS7SystemConfigurationLanguageManager.Instance.GetText(22006141), null, null, EVPMessageButtons.Ok, "/Pelnolia.Icons;component/Basic/Info_128.png");
				}
			}
		}

		/// <summary>
		/// Same flow as ExportDeviceToWldFile but with only the Step 7 program blocks. The method
		/// returns early when the owner CPU has no code project or no download objects.
		/// </summary>
		public void ExportStep7ProgramToWldFile(string path, bool withDialogResult = false) {
			var step7Blocks = GetStep7ProgramBlocks();
			if (step7Blocks == null) {
				return;
			}
			if (!ValidateDownloadObjects(step7Blocks)) {
				return;
			}
			path = CheckWldPath(path);
			if (String.IsNullOrEmpty(path)) {
				return;
			}
			Instance.ModelViewManager.ProjectManager.ProjectSolution.ActiveProject.Compile(false);
			if (withDialogResult) {
				VPDialogProviderFactory.ShowProgress(ProgressAnimationColor.Blue, VPS7SystemConfigurationLanguageManager.Instance.GetText(22006142), 16);
			}
			var success = WriteWldFile(path, step7Blocks);

			if (withDialogResult) {
				VPDialogProviderFactory.HideProgress();
				if (success) {
					VPDialogProviderFactory.ShowUserRequestDialog(string.Empty, VPS7SystemConfigurationLanguageManager.Instance.GetText(22006141), null, null, EVPMessageButtons.Ok, "/Pelnolia.Icons;component/Basic/Info_128.png");
				}
			}
		}

		/// <summary>
		/// Writes the WLD image that VPS7WldDataBlock builds from this configuration as a whole,
		/// with no compile-state check. Write errors are logged and leave success false.
		/// </summary>
		public void ExportHwToWldFile(string path, bool withDialogResult = false) {
			bool success = false;
			path = CheckWldPath(path);
			if (String.IsNullOrEmpty(path)) {
				return;
			}
			Instance.ModelViewManager.ProjectManager.ProjectSolution.ActiveProject.Compile(false);
			if (withDialogResult) {
				VPDialogProviderFactory.ShowProgress(ProgressAnimationColor.Blue, VPS7SystemConfigurationLanguageManager.Instance.GetText(22006142), 16);
			}
			if (!String.IsNullOrEmpty(path)) {
				try {
					System.IO.FileStream fs = System.IO.File.Create(path);
					VPS7WldDataBlock wldBlock = new VPS7WldDataBlock();
					byte[] hwDefinitons = wldBlock.CreateBinaryStream(this, false);
					fs.Write(hwDefinitons, 0, hwDefinitons.Length);
					fs.Close();
					success = true;
				} catch (System.Exception ex) {
					VPLoggingFunctions.Error(this, ex.Message);
				}
			}
			if (withDialogResult) {
				VPDialogProviderFactory.HideProgress();
				if (success) {
					VPDialogProviderFactory.ShowUserRequestDialog(string.Empty, VPS7SystemConfigurationLanguageManager.Instance.GetText(22006141), null, null, EVPMessageButtons.Ok, "/Pelnolia.Icons;component/Basic/Info_128.png");
				}
			}
		}
		/// <summary>
		/// Concatenates the binary streams of the given blocks, in collection order, into one file.
		/// No compile takes place, and errors are not caught here.
		/// </summary>
		public void ExportCpHwToWldFile(string path, Collection<IVPS7SystemDataBlock> blockCollection, bool withDialogResult = false) {
			bool success = false;
			path = CheckWldPath(path);
			if (String.IsNullOrEmpty(path)) {
				return;
			}
			if (withDialogResult) {
				VPDialogProviderFactory.ShowProgress(ProgressAnimationColor.Blue, VPS7SystemConfigurationLanguageManager.Instance.GetText(22006142), 16);
			}
			if (!String.IsNullOrEmpty(path)) {
				System.IO.FileStream fs = System.IO.File.Create(path);
				VPBinary hwDefinitions = new VPBinary();
				foreach (IVPS7SystemDataBlock block in blockCollection) {
					hwDefinitions.AppendBytes(block.CreateBinaryStream());
				}
				var tmp = hwDefinitions.Bytes;
				fs.Write(tmp, 0, tmp.Length);
				fs.Close();
				success = true;
			}
			if (withDialogResult) {
				VPDialogProviderFactory.HideProgress();

				if (success) {
					VPDialogProviderFactory.ShowUserRequestDialog(string.Empty, VPS7SystemConfigurationLanguageManager.Instance.GetText(22006141), null, null, EVPMessageButtons.Ok, "/Pelnolia.Icons;component/Basic/Info_128.png");
				}
			}
		}

		/// <summary>
		/// Returns true only when the file was created and written. Errors are logged and give
		/// false.
		/// </summary>
		private bool WriteWldFile(string path, IEnumerable<IVPDownloadObject> blockList) {
			if (!String.IsNullOrEmpty(path)) {
				try {
					System.IO.FileStream fs = System.IO.File.Create(path);
					VPS7WldDataBlock wldBlock = new VPS7WldDataBlock();
					byte[] hwDefinitons = wldBlock.CreateBinaryStream(blockList);
					fs.Write(hwDefinitons, 0, hwDefinitons.Length);
					fs.Close();
					return true;
				} catch (System.Exception ex) {
					VPLoggingFunctions.Error(this, ex.Message);
				}
			}
			return false;
		}
		/// <summary>
		/// An empty path opens a save dialog limited to .wld files. If the dialog is cancelled, the
		/// path stays empty and the callers stop.
		/// </summary>
		private static string CheckWldPath(string path) {
			if (String.IsNullOrEmpty(path)) {
				SaveFileDialog selectFilterDialog = new SaveFileDialog {
					Filter = @"wld Files|*.wld",
					Title = VPS7SystemConfigurationLanguageManager.Instance.GetText(22007171, "Save an WLD File")
				};
				var result = selectFilterDialog.ShowDialog();
				if (result.HasValue && result.Value) {
					path = selectFilterDialog.FileName;
				}
			}
			return path;
		}

		/// <summary>
		/// Null means there is nothing to add: either no owner CPU, no main PLC or code project, or
		/// a code project with no download objects.
		/// </summary>
		private List<IVPDownloadObject> GetStep7ProgramBlocks() {
			var ownerCpuDev = _ownerDevice as IVPCpuDevice;
			var ownerCodeProject = ownerCpuDev?.MainPlc?.S7CodeProject;
			if (ownerCodeProject == null) {
				return null;
			}

			var downloadObjects = ownerCodeProject.DownloadObjects.ToList();
			if (!downloadObjects.Any()) {
				return null;
			}
			return downloadObjects;
		}

		/// <summary>
		/// With no object needing a compile, returns true at once. Otherwise the user sees every
		/// such object and continues only by choosing Yes.
		/// </summary>
		private bool ValidateDownloadObjects(List<IVPDownloadObject> downloadObjects) {
			if (downloadObjects.Any(b => b.IsCompileRequired)) {
				var strMessage = VPS7SystemConfigurationLanguageManager.Instance.GetText(22006160, "@Erforderliche Kompilierung bei den folgenden WLD Quellen:") + "\n ";

				foreach (IVPDownloadObject downloadObject in downloadObjects.Where(b => b.IsCompileRequired)) {
					string elementLocation = downloadObject.FileName;
					var treeElement = downloadObject.ModelObject as IVPTreeItemExtension;
					if (treeElement != null) {
						elementLocation = $"{elementLocation} - {treeElement.TreeCaption}";
					}
					// Each name, with its tree caption when there is one, is followed by ", ". For
					// names A and B the list reads "A, B, " and the Substring below trims it to
					// "A, B".
					strMessage = $"{strMessage}{elementLocation}, ";
				}
				strMessage = strMessage.Substring(0, strMessage.Length - 2);
				return VPDialogProviderFactory.ShowUserRequestDialog(string.Empty, $"{VPS7SystemConfigurationLanguageManager.Instance.GetText(22006161, "@Ein übersetzen von mindestens einer WLD Quelle ist erforderlich!")} {VPS7SystemConfigurationLanguageManager.Instance.GetText(22006162, "@Wenn Sie fortfahren, dann wird der letzte kompilierte Zustand exportiert.")}\n{VPS7SystemConfigurationLanguageManager.Instance.GetText(22006163, "@Möchten Sie mit dem Export der WLD Quellen fortfahren?")}", strMessage,
					null, EVPMessageButtons.YesNo, "/Pelnolia.Icons;component/Basic/Help_128.png") == EVPDialogButtonTypes.YesButton;
			}
			return true;
		}

		#endregion
		/// <summary>
		/// Marks this element as changed and raises the change notification on the owning
		/// component, if the owner is a component.
		/// </summary>
		public void SetAsChanged() {
			this.SetObjectAsChanged();
			var cmp = (ItemOwner as VPComponent);
			cmp?.OnChangeComponent();
		}

		#region  UpdateDevice
		/// <summary>
		/// For a CPU owner, HMI devices connected through the first CP component's Ethernet
		/// element, and any onboard HMI component, refresh their symbol references to this CPU.
		/// After that, every intelligent slave element of the device's bus components sets up its
		/// address ranges.
		/// </summary>
		public void SetupDevicesCommonConfiguration() {
			var componentCp = _ownerDevice.SubItems.OfType<VPComponentCp>().FirstOrDefault();
			IVPElementCpEthernet elementCpEthernet = componentCp?.SubItems.OfType<IVPElementCpEthernet>().FirstOrDefault();
			if (_ownerDevice is IVPCpuDevice cpuDevice) {
				if (elementCpEthernet != null) {
					var connectedHmis = elementCpEthernet.ConnectedDevices.OfType<IVPHmiDevice>();
					connectedHmis.ForEach(item => {
						item.SubItems?.OfType<IVPHmiComponent>().FirstOrDefault()?.RefreshSymbolTableVariableReferences(cpuDevice);
					});
				}

				var onboardHmiDevice = ItemOwner.ItemOwner.SubItems.OfType<IVPHmiPlcOnBoardComponent>().FirstOrDefault();
				onboardHmiDevice?.RefreshSymbolTableVariableReferences(cpuDevice);
			}

			//generated configuration dependent on other device elements
			var devices = _ownerDevice.Components.OfType<IVPBusComponent>();
			foreach (var deviceComponent in devices) {
				var inteligentSlaves = deviceComponent.Elements.OfType<IVPIntelligentSlaveElement>();
				foreach (var inteligentSlave in inteligentSlaves) {
					RegisterISlaveConfigurationInMasterPlc(inteligentSlave);
				}
			}
		}

		private void RegisterISlaveConfigurationInMasterPlc(IVPIntelligentSlaveElement slaveElement) {
			slaveElement.InitializeAddressRanges();
		}

		/// <summary>
		/// Registers each bus component's first variables configuration, and those of its IO
		/// elements, with the S7 project. Configurations that are missing are skipped through null
		/// checks.
		/// </summary>
		private void RegisterVariablesConfigurationInProject() {
			foreach (var busComponent in _ownerDevice.Components.OfType<IVPBusComponent>()) {
				VPItemDataLoadProfiler.Instance.LoadObjectStart(busComponent, "Register Variables");
				var varElem = busComponent.Elements.OfType<IElemVariables>().FirstOrDefault();
				varElem?.VariablesConfiguration?.RegisterToS7Project(busComponent);
				busComponent.Elements.OfType<IVPElementIo>().ForEach(ioElement =>
				{
					ioElement.ElemVariables?.VariablesConfiguration?.RegisterToS7Project(busComponent, ioElement as VPElement);
				});
				VPItemDataLoadProfiler.Instance.LoadObjectEnd(busComponent, "Setup Variables");
			}
		}

		/// <summary>
		/// Bus components get variable and parameter configurations only when they have none, and a
		/// new variables configuration is initialized right away.
		/// </summary>
		private void SetupDevicesVariablesAndParameterConfiguration() {
			//generate new variable table
			foreach (var busComponent in _ownerDevice.Components.OfType<IVPBusComponent>()) {
				VPItemDataLoadProfiler.Instance.LoadObjectStart(busComponent, "Setup Variables");
				var varElem = busComponent.Elements.OfType<IElemVariables>().FirstOrDefault();
				var parElem = busComponent.Elements.OfType<IElemParameter>().FirstOrDefault();
				if (varElem != null && varElem.VariablesConfiguration == null) {
					varElem.VariablesConfiguration = new S7VariablesConfiguration(varElem);
					varElem.VariablesConfiguration.Init();
				}
				if (parElem != null && parElem.ParameterConfiguration == null) {
					parElem.ParameterConfiguration = new VPS7ParameterConfiguration(parElem);
					parElem.ParameterConfiguration.Init();
				}
				busComponent.Elements.OfType<IVPElementIo>().ForEach(ioElement => {
					// For IO elements, a variables configuration is created if missing, but Init
					// runs on every call.
					if (ioElement.ElemVariables != null) {
						if (ioElement.ElemVariables.VariablesConfiguration == null) {
							ioElement.ElemVariables.VariablesConfiguration = new S7VariablesConfiguration(ioElement.ElemVariables);
						}
						ioElement.ElemVariables.VariablesConfiguration?.Init();
					}
					if (ioElement.ElemParameter != null) {
						// An IO element's parameter configuration is always replaced by a new one
						// and initialized, even when one already exists.
						ioElement.ElemParameter.ParameterConfiguration = new VPS7ParameterConfiguration(ioElement.ElemParameter);
						ioElement.ElemParameter.ParameterConfiguration.Init();
					}
				});
				VPItemDataLoadProfiler.Instance.LoadObjectEnd(busComponent, "Setup Variables");
			}
		}

		#endregion
	}
}
