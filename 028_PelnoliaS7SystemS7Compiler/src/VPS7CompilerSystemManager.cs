/*
 * Maps each compiler owner item to a VPS7CompileControllerContainer that holds compile controllers
 * keyed by compiler type, and routes compiler calls to them. Owners are registered lazily: the
 * CheckCallParameter overloads validate the arguments, register unknown owners with the first node
 * of the default function library, and check that the requested compiler type is present before
 * Call or CallAsync forward to that controller. Block lookups find the owner of a calling compiler
 * by searching the containers for it, then search that owner's blocks and import SDB/SFB system
 * blocks on demand. The constructor registers an externals configuration with the wrapper factory
 * when one is configured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelnolia.S7System.Extension.Compiler;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Compiler.Controller;
using Pelnolia.S7System.S7Compiler.Languages;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes.Constants;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.S7Compiler
{
    public class VPS7CompilerSystemManager : VPCompilerBaseManager, IVPCompilerManagerS7System
    {
        /// <summary>
        /// One container per owner item; entries are added only through AddRegistration and removed
        /// only through Unregister.
        /// </summary>
        private readonly Dictionary<VPItem, VPS7CompileControllerContainer> _registrations; 

        public static VPS7CompilerSystemManager Instance = new VPS7CompilerSystemManager();
        
        public VPSystem.VPManagement.ConfigurationsManagement.IVPConfiguration DefaultFunctionLibrary
        {
            get
            {
                // Null when there is no configuration manager or the compiler controller
                // configuration id is not registered.
                return VPBindingManager.Instance.ConfigurationManager != null && VPBindingManager.Instance.ConfigurationManager.IsRegistered(SVPConfigurationConstants.SystemConfigCompilerControllerId) 
                        ? VPBindingManager.Instance.ConfigurationManager[SVPConfigurationConstants.SystemConfigCompilerControllerId] 
                        : null;
            }
        }

        public VPS7CompileControllerContainer this[VPItem owner]
        {
            // Yields null for an owner without a container, which is why the call paths check
            // IsRegistered or lazily register first.
            get { return _registrations.FirstOrDefault(func => func.Key == owner).Value; }
        }

        public VPS7CompilerSystemManager()
        {
            // The externals configuration is handed to the wrapper factory only if it is already
            // registered when this manager is constructed.
            if (VPBindingManager.Instance.ConfigurationManager != null && VPBindingManager.Instance.ConfigurationManager.IsRegistered(SVPConfigurationConstants.SystemConfigCompilerExternalsId))
            {
                CompilerManagement.Factory.VPWrapperFactory.Instance.Register(VPBindingManager.Instance.ConfigurationManager[SVPConfigurationConstants.SystemConfigCompilerExternalsId]);
            }
            _registrations = new Dictionary<VPItem, VPS7CompileControllerContainer>();
        }

        /// <summary>
        /// Returns null when no container holds the caller or its owner does not implement
        /// IVPS7DisassemblerOwner.
        /// </summary>
        public byte[] GetBlockBinary(IVPCompiler caller, EVPBlockTypes blockType, int blockinstance)
        {
            var disassemblerOwner = GetDisassemblerOwner(caller);
            return disassemblerOwner == null ? null : disassemblerOwner.GetBlockBinary(blockType, blockinstance);
        }

        public S7Block.S7Block GetBlock(IVPCompiler caller, EVPBlockTypes blockType, int blockinstance)
        {
            return GetBlockInternal(GetCompilerOwner(caller), blockType, blockinstance, true);
        }

        public S7Block.S7Block GetBlock(IVPS7CompilerOwner owner, EVPBlockTypes blockType, int blockinstance)
        {
            return GetBlockInternal(owner, blockType, blockinstance, true);
        }

        /// <summary>
        /// Pads the line with spaces so a call token at its start or end still matches the
        /// space-delimited search. " CALL " is tried first, then " CC ", then " UC ", on an
        /// upper-cased copy. tokenlen is the token plus its leading space, so the substring starts
        /// just after the keyword. For example, "CALL FB 10, DB 11" becomes " CALL FB 10, DB 11 ",
        /// is found at 0, and is cut from 5 to "FB 10, DB 11". Text after the first comma is
        /// dropped, leaving "FB 10" for GetCallTokenInfo.
        /// </summary>
        public S7Block.S7Block GetBlock(IVPS7CompilerOwner owner, string codeLine, bool createWhenNotExists = true)
        {
            if (!String.IsNullOrEmpty(codeLine))
            {
                codeLine = " " + codeLine + " ";
                var tokenlen = 5;
                var positioncc = codeLine.ToUpper().IndexOf(" CALL ", StringComparison.Ordinal);
                if (positioncc < 0)
                {
                    positioncc = codeLine.ToUpper().IndexOf(" CC ", StringComparison.Ordinal);
                    tokenlen = 3;
                }
                if (positioncc < 0)
                {
                    positioncc = codeLine.ToUpper().IndexOf(" UC ", StringComparison.Ordinal);
                    tokenlen = 3;
                }
                if (positioncc >= 0)
                {
                    var blockinfo = codeLine.Substring(positioncc + tokenlen).Trim();
                    var index = blockinfo.IndexOf(",", StringComparison.Ordinal);
                    if (index >= 0)
                    {
                        blockinfo = blockinfo.Substring(0, index);
                    }
                    var info = blockinfo.GetCallTokenInfo();

                    return GetBlockInternal(owner, info.BlockType, info.BlockNumber, createWhenNotExists);
                }
            }
            // Null for a null or empty line, or a line with none of the three call tokens.
            return null;
        }

        /// <summary>
        /// Converts the int type to EVPS7CompilerType. Returns null for a null owner, an
        /// unregistered owner or a missing compiler type, and never registers the owner.
        /// </summary>
        public override IVPCompiler GetCompileControllerByType(VPItem owner, int type)
        {
            return owner != null && IsRegistered(owner) && this[owner].IsLibaryRegistered((S7System.Enumeration.EVPS7CompilerType)type)
                    ? this[owner][(S7System.Enumeration.EVPS7CompilerType)type]
                    : null;
        }

        /// <summary>
        /// Skips blocks whose item status is Deleted. When no block matches, only SDBSeg and SFBSeg
        /// are imported through the owner, and only if createWhenNotExists is set. Any other
        /// missing type returns null.
        /// </summary>
        private static S7Block.S7Block GetBlockInternal(IVPS7CompilerOwner owner, EVPBlockTypes blockType, int blockinstance, bool createWhenNotExists)
        {
            S7Block.S7Block retValue = null;
            if (owner != null)
            {
                retValue = owner.Blocks.FirstOrDefault(block => block.Header.BlockType == blockType && block.Header.BlockNumber == blockinstance && block.ItemData.Status != VPSystem.VPTypes.Enumeration.EVPItemStatus.Deleted);
                if (retValue == null && (blockType == EVPBlockTypes.SDBSeg || blockType == EVPBlockTypes.SFBSeg) && createWhenNotExists)
                {
                    retValue = owner.ImportSystemBlock(blockType, blockinstance);
                }
            }
            return retValue;
        }

        public IVPS7CompilerOwner GetCompilerOwner(IVPCompiler caller)
        {
            IVPS7CompilerOwner retValue = null;
            // Returns the first owner whose container holds the caller and whose key implements
            // IVPS7CompilerOwner. A matching container whose key lacks the interface is skipped.
            foreach (var reg in _registrations.Where(reg => reg.Value.Items.Contains(caller)))
            {
                retValue = reg.Key as IVPS7CompilerOwner;
                if (retValue != null) break;
            }
            return retValue;
        }

        public IVPS7DisassemblerOwner GetDisassemblerOwner(IVPCompiler caller)
        {
            IVPS7DisassemblerOwner retValue = null;
            foreach (var reg in _registrations.Where(reg => reg.Value.Items.Contains(caller)))
            {
                retValue = reg.Key as IVPS7DisassemblerOwner;
                if (retValue != null) break;
            }
            return retValue;
        }

        /// <summary>
        /// Validates in an order each step depends on: Source is checked before
        /// Source.CompilerOwner is read, and the owner is registered before its container is
        /// indexed. A null arg, a non-S7 owner or a failed registration returns false without
        /// setting arg.Error. A null Source or an unregistered language sets arg.Error.
        /// </summary>
        private  bool CheckCallParameter(IVPCompilerCallArguments arg)
        {
            if (arg == null)
            {
                return false;
            }
            if (arg.Source == null)
            {
                arg.Error = new Exception.VPS7CompilerException(this,
                    "::CheckCallParameter",
                    String.Format(VPS7SystemCompilerLanguageManager.Instance.GetText(1053, "@Error: compiler function call can't be execute (block instance is null)")));
                return false;
            }
            if (!(arg.Source.CompilerOwner is IVPS7CompilerOwner))
            {
                return false;
            }
            if (!IsRegistered(arg.Source.CompilerOwner))
            {
                // Register uses the default library, so an owner first seen here gets that
                // library's controllers.
                if (!Register(arg.Source.CompilerOwner)) return false;
            }
            if (!this[arg.Source.CompilerOwner].IsLibaryRegistered(arg.Source.CodeLanguage))
            {
                arg.Error = new Exception.VPS7CompilerException(this,
                    "::CheckCallParameter",
                    String.Format(VPS7SystemCompilerLanguageManager.Instance.GetText(1054, "@Error: compiler libary is not registered (type: {0})"), Enum.GetName(arg.Source.CodeLanguage.GetType(), arg.Source.CodeLanguage)));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same chain for target arguments, keyed by CompilerOwner and CompilerType instead of
        /// Source; a null owner fails without setting arg.Error.
        /// </summary>
        private bool CheckCallParameter(IVPCompilerTargetArguments arg)
        {
            if (arg == null)
            {
                return false;
            }
            if (arg.CompilerOwner == null)
            {
                return false;
            }
            if (!IsRegistered(arg.CompilerOwner))
            {
                if (!Register(arg.CompilerOwner)) return false;
            }
            if (!this[arg.CompilerOwner].IsLibaryRegistered(arg.CompilerType))
            {
                arg.Error = new Exception.VPS7CompilerException(this,
                    "::CheckCallParameter",
                    String.Format(VPS7SystemCompilerLanguageManager.Instance.GetText(1054, "@Error: compiler libary is not registered (type: {0})"), Enum.GetName(arg.CompilerType.GetType(), arg.CompilerType)));
                return false;
            }
            return true;
        }

        private bool CheckCallParameter(IVPS7CompilerOwner owner)
        {
            if (owner == null)
            {
                // The exception is created and flushed rather than thrown, so callers only see
                // false.
                new Exception.VPS7CompilerException(this,
                    "::CheckCallParameter",
                    String.Format(VPS7SystemCompilerLanguageManager.Instance.GetText(1057, "@Error: The compiler owner instance is invalid (null reference)"))).Flush();
                return false;
            }
            return true;
        }

        /// <summary>
        /// The owner is checked through the IVPS7CompilerOwner cast, so an owner without that
        /// interface fails as null. Once the check passes, owner is non-null and can receive the
        /// OnNotifyMessage for a null library.
        /// </summary>
        private  bool CheckCallParameter(IVPCompileManagerOwner owner, IVPConfigurationNode libary)
        {
            if (CheckCallParameter(owner as IVPS7CompilerOwner))
            {
                if (libary == null)
                {
                    owner.OnNotifyMessage(this, new Exception.VPS7CompilerException(this,
                        "::CheckCallParameter",
                        String.Format(VPS7SystemCompilerLanguageManager.Instance.GetText(1058, "@Error: The compiler function libary is invalid (null reference)"))));
                    return false;
                }
                return true;
            }
            return false;
        }

        public override Boolean IsRegistered(VPItem itemOwner)
        {
            return _registrations.ContainsKey(itemOwner);
        }

        public override Boolean Register(VPItem itemOwner)
        {
            // Registers with the first node of DefaultFunctionLibrary's content.
            return Register(itemOwner, DefaultFunctionLibrary.Content.First());
        }

        public override Boolean Register(VPItem itemOwner, IVPConfigurationNode libary)
        {
            if (CheckCallParameter(itemOwner as IVPCompileManagerOwner, libary))
            {
                // AddRegistration does nothing if a container already exists, so repeated Register
                // calls add libraries to the same container.
                AddRegistration(itemOwner);
                return _registrations[itemOwner].Add(libary);
            }
            return false;
        }

        /// <summary>
        /// Returns true without replacing anything when a controller of the same type is already
        /// registered; otherwise the result of adding this controller is returned.
        /// </summary>
        public Boolean Register(VPItem itemOwner, Base.VPS7ControllerBase controller)
        {
            if (CheckCallParameter(itemOwner as IVPS7CompilerOwner))
            {
                AddRegistration(itemOwner);
                return (_registrations[itemOwner].IsLibaryRegistered(controller.Type) || _registrations[itemOwner].Add(controller.Type, controller));
            }
            return false;
        }

        private void AddRegistration(VPItem itemOwner)
        {
            if (IsRegistered(itemOwner)) return;
            // The container receives the owner cast to IVPCompileManagerOwner, which is null when
            // the item does not implement it.
            var container = new VPS7CompileControllerContainer(itemOwner as IVPCompileManagerOwner);
            _registrations.Add(itemOwner, container);
        }

        public override Boolean Unregister(VPItem itemOwner)
        {
            if (CheckCallParameter(itemOwner as IVPS7CompilerOwner) && IsRegistered(itemOwner))
            {
                // Clears the container before removing it from the map.
                this[itemOwner].Clear();
                return _registrations.Remove(itemOwner);
            }
            return false;
        }
                                                                              
        /// <summary>
        /// Target actions route by CompilerOwner and CompilerType and return false when arg is not
        /// IVPCompilerTargetArguments. All four target branches run the same validate-then-call
        /// sequence. Every other action routes by Source.CompilerOwner and Source.CodeLanguage.
        /// </summary>
        public Boolean Call(IVPCompilerCallArguments arg)
        {
            if (arg == null)
            {
                return false;
            }
            switch (arg.Action)
            {
                case CompilerManagement.Enumeration.EVPCompilerAction.ClearBuffer:
                    var cliArgs = arg as IVPCompilerTargetArguments;
                    return cliArgs != null && (CheckCallParameter(cliArgs) && this[cliArgs.CompilerOwner][cliArgs.CompilerType].Call(arg));

                case CompilerManagement.Enumeration.EVPCompilerAction.ReadStationInfo:
                case CompilerManagement.Enumeration.EVPCompilerAction.ReadSymbolInfo:
                case CompilerManagement.Enumeration.EVPCompilerAction.Parse:
                    var genArgs = arg as IVPCompilerTargetArguments;
                    return genArgs != null && (CheckCallParameter(genArgs) && this[genArgs.CompilerOwner][genArgs.CompilerType].Call(arg));

                case CompilerManagement.Enumeration.EVPCompilerAction.Disassemble:
                    var desArgs = arg as IVPCompilerTargetArguments;
                    return desArgs != null && (CheckCallParameter(desArgs) && this[desArgs.CompilerOwner][desArgs.CompilerType].Call(arg));

                case CompilerManagement.Enumeration.EVPCompilerAction.MonitoringPrepare:
                case CompilerManagement.Enumeration.EVPCompilerAction.MonitoringParseData:
                case CompilerManagement.Enumeration.EVPCompilerAction.ByteOffsetOfLineAbsolute:
                    var sclArgs = arg as IVPCompilerTargetArguments;
                    return sclArgs != null && (CheckCallParameter(sclArgs) && this[sclArgs.CompilerOwner][sclArgs.CompilerType].Call(arg));

                default:
                    // The && stops before indexing when validation fails, so no missing container
                    // or controller is dereferenced.
                    return CheckCallParameter(arg) && this[arg.Source.CompilerOwner][arg.Source.CodeLanguage].Call(arg);
            }
        }

        /// <summary>
        /// Mirrors Call: the controller is awaited only after validation succeeds. A target action
        /// whose arg has the wrong type breaks out to the final false.
        /// </summary>
        public async Task<Boolean> CallAsync(IVPCompilerCallArguments arg)
        {
            if (arg == null)
            {
                return false;
            }
            switch (arg.Action)
            {
                case CompilerManagement.Enumeration.EVPCompilerAction.ClearBuffer:
                    var cliArgs = arg as IVPCompilerTargetArguments;
                    if (cliArgs != null)
                    {
                        var retc = CheckCallParameter(cliArgs);
                        if (retc) retc = await this[cliArgs.CompilerOwner][cliArgs.CompilerType].CallAsync(arg);
                        return retc;
                    }
                    break;

                case CompilerManagement.Enumeration.EVPCompilerAction.ReadStationInfo: 
                case CompilerManagement.Enumeration.EVPCompilerAction.ReadSymbolInfo:        
                case CompilerManagement.Enumeration.EVPCompilerAction.Parse:
                    var genArgs = arg as IVPCompilerTargetArguments;
                    if (genArgs != null)
                    {
                        var retg = CheckCallParameter(genArgs);
                        if (retg) retg = await this[genArgs.CompilerOwner][genArgs.CompilerType].CallAsync(arg);
                        return retg;
                    }
                    break;

                case CompilerManagement.Enumeration.EVPCompilerAction.Disassemble:
                    var desArgs = arg as IVPCompilerTargetArguments;
                    if (desArgs != null)
                    {
                        var retd = CheckCallParameter(desArgs);
                        if (retd) retd = await this[desArgs.CompilerOwner][desArgs.CompilerType].CallAsync(arg);
                        return retd;
                    }
                    break;

                case CompilerManagement.Enumeration.EVPCompilerAction.MonitoringPrepare:
                case CompilerManagement.Enumeration.EVPCompilerAction.MonitoringParseData:
                case CompilerManagement.Enumeration.EVPCompilerAction.ByteOffsetOfLineAbsolute:
                    var sclArgs = arg as IVPCompilerTargetArguments;
                    if (sclArgs != null)
                    {
                        var retp = CheckCallParameter(sclArgs);
                        if (retp) retp = await this[sclArgs.CompilerOwner][sclArgs.CompilerType].CallAsync(arg);
                        return retp;
                    }
                    break;

                default:
                    var ret = CheckCallParameter(arg);
                    if (ret) ret = await this[arg.Source.CompilerOwner][arg.Source.CodeLanguage].CallAsync(arg);
                    return ret;
            }
            // Reached only when a target action received arguments that are not
            // IVPCompilerTargetArguments.
            return false;
        }
    }
}
