/*
 * Abstract base for compiler managers: subclasses register owner items, with or without a
 * configuration node, and return the compiler for an owner and numeric type.
 */
using System;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;

namespace Pelnolia.VPSystem.VPManagement.CompilerManagement
{
    public abstract class VPCompilerBaseManager : VPObject, IVPCompilerManager
    {
        protected VPCompilerBaseManager()
        {
        }

        /// <summary>
        /// Empty until set; VPCompilerManagerHolder assigns a new Guid on registration when it is
        /// empty.
        /// </summary>
        public Guid Id { get; set; }

        public abstract bool IsRegistered(VPItem owner);
        public abstract bool Register(VPItem owner);
        public abstract bool Register(VPItem owner, IVPConfigurationNode libary);
        public abstract bool Unregister(VPItem project);
        public abstract IVPCompiler GetCompileControllerByType(VPItem owner, int type);
    }
}
