/*
 * Keeps a registry of compiler wrappers keyed by wrapper type, filled either directly or from
 * configuration nodes that name an assembly and a class to create by reflection. Lookups return
 * the registered object itself, so all callers asking for one type share one instance. Reflection
 * failures do not reach the caller: each is wrapped in a system exception and flushed, and the
 * loop goes on with the next node.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Pelnolia.S7System.CompilerManagement.Enumeration;
using Pelnolia.S7System.CompilerManagement.Interface;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;

namespace Pelnolia.S7System.CompilerManagement.Factory
{
    public class VPWrapperFactory
    {
        public static VPWrapperFactory Instance = new VPWrapperFactory();

        /// <summary>
        /// Holds at most one wrapper per type; the first one registered for a type stays.
        /// </summary>
        private readonly Dictionary<EVPCompilerWrapperType, IVPCompilerWrapper> _registering;

        private VPWrapperFactory()
        {
            _registering = new Dictionary<EVPCompilerWrapperType, IVPCompilerWrapper>();
        }

        #region Add/Remove

        public void Register(IVPConfiguration wrappers)
        {
            if (wrappers == null)
            {
                return;
            }

            Add(wrappers);
        }

        public void Register(IVPCompilerWrapper wrapper)
        {
            if (wrapper == null)
            {
                return;
            }

            // A second wrapper of an already registered type is dropped without notice, not
            // swapped in; to replace one, unregister it first.
            if (!_registering.ContainsKey(wrapper.WrapperType))
            {
                _registering.Add(wrapper.WrapperType, wrapper);
            }
        }

        public void Unregister(IVPCompilerWrapper wrapper)
        {
            if (wrapper == null)
            {
                return;
            }

            // Removal goes by type only, so passing any wrapper of that type removes whichever
            // instance is registered for it.
            if (_registering.ContainsKey(wrapper.WrapperType))
            {
                _registering.Remove(wrapper.WrapperType);
            }
        }

        /// <summary>
        /// No new object is made here: the stored wrapper is returned, or null when nothing is
        /// registered for the type.
        /// </summary>
        public IVPCompilerWrapper CreateWrapperInstance(EVPCompilerWrapperType type)
        {
            if (!_registering.ContainsKey(type))
            {
                return null;
            }

            return _registering[type];
        }

        #endregion Add/Remove

        #region Operation

        private void Add(IVPConfigurationNode wrapperConfig)
        {
            if (wrapperConfig == null)
            {
                return;
            }

            // Declared outside the loop, so a node lacking one of the two attributes reuses the
            // value read from an earlier node; a node with only a wrapper attribute is paired with
            // the previous node's assembly.
            var assemblyname = string.Empty;
            var classname = string.Empty;

            foreach (IVPConfigurationNode configNode in wrapperConfig.Nodes)
            {
                foreach (var attrib in configNode.Attributes)
                {
                    // Only the assembly and wrapper keys are read; other keys are ignored, and a
                    // repeated key keeps its last value.
                    switch (attrib.Key)
                    {
                        case "assembly":
                            assemblyname = attrib.Value.ToString();
                            break;
                        case "wrapper":
                            classname = attrib.Value.ToString();
                            break;
                    }
                }

                if (!string.IsNullOrEmpty(assemblyname) && !string.IsNullOrEmpty(classname))
                {
                    try
                    {
                        // Activator.CreateInstance with assembly and type names returns an
                        // ObjectHandle; Unwrap yields the object, and if it does not implement the
                        // wrapper interface the cast throws InvalidCastException, which reaches
                        // the general catch below.
                        var inst = Activator.CreateInstance(assemblyname, classname);
                        var wrapper = (IVPCompilerWrapper)inst.Unwrap();
                        // Goes through Register, so a second wrapper for a type already present is
                        // skipped.
                        Register(wrapper);
                    }
                    catch (TypeLoadException e)
                    {
                        InvokeError(new VPSystemException(this, "::Add", e.Message, e));
                    }
                    catch (MissingMethodException e)
                    {
                        InvokeError(new VPSystemException(this, "::Add", e.Message, e));
                    }
                    catch (MethodAccessException e)
                    {
                        InvokeError(new VPSystemException(this, "::Add", e.Message, e));
                    }
                    catch (MemberAccessException e)
                    {
                        InvokeError(new VPSystemException(this, "::Add", e.Message, e));
                    }
                    catch (FileNotFoundException e)
                    {
                        InvokeError(new VPSystemException(this, "::Add", e.Message, e));
                    }
                    catch (ArgumentNullException e)
                    {
                        InvokeError(new VPSystemException(this, "::Add", e.Message, e));
                    }
                    catch (TargetInvocationException e)
                    {
                        InvokeError(new VPSystemException(this, "::Add", e.Message, e));
                    }
                    catch (System.Exception e)
                    {
                        InvokeError(new VPSystemException(this, "::Add", e.Message, e));
                    }
                }
            }
        }
    
        private void Add(IVPConfiguration configuration)
        {
            if (configuration == null)
            {
                return;
            }

            // Each top-level content node is treated as a wrapper section whose child nodes
            // describe one wrapper each.
            foreach (IVPConfigurationNode content in configuration.Content)
            {
                Add(content);
            }
        }

        private static void InvokeError(VPSystemException ex)
        {
            // Flushing is the only reporting step; nothing is rethrown to the caller.
            ex?.Flush();
        }

        #endregion Operation
    }
}
