#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Compiler.Exception;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement;

#endregion

namespace Pelnolia.S7System.S7Compiler.Controller
{
    /// <summary>
    ///     Compile controller container to manipulate function registered in the compile system.
    /// </summary>
    public class VPS7CompileControllerContainer
    {
        #region Fields

        /// <summary>
        /// Keyed by code language, so at most one compiler is registered per language; a later
        /// registration replaces the earlier one.
        /// </summary>
        private readonly Dictionary<EVPS7CompilerType, IVPCompiler> _functions;

        #endregion

        #region CompilerOwner

        /// <summary>
        ///     Gets the owner which contains this provider.
        /// </summary>
        internal IVPCompileManagerOwner CompilerOwner {get; private set;}

        #endregion

        #region public function[codeLanguage]
        /// <summary>
        ///     Gets the <see cref="IVPCompiler" /> with the specified code language tag.
        /// </summary>
        /// <value>The item.</value>
        /// <param name="codeLanguage">The code language</param>
        /// <returns></returns>
        public IVPCompiler this[EVPS7CompilerType codeLanguage]
        {
            get
            {
                // Returns null when no compiler is registered for the language; FirstOrDefault
                // yields a default pair, whose Value is null, instead of throwing
                // KeyNotFoundException.
                return
                    _functions.FirstOrDefault(func => func.Key == codeLanguage).Value;
            }
        }
        #endregion

        #region Items

        /// <summary>
        ///     Gets all registered <see cref="IVPCompiler" />.
        /// </summary>
        /// <value>The items.</value>
        public IEnumerable<IVPCompiler> Items
        {
            get
            {
                // Lazy projection over the live dictionary; enumerating it while Add, Remove or
                // Clear runs throws InvalidOperationException.
                return _functions.Select(function => function.Value);
            }
        }

        #endregion
        #region Ctor

        /// <summary>
        ///     Initializes a new instance of the <see cref="VPS7CompileControllerContainer" /> class.
        /// </summary>
        /// <param name="owner">The owner object of this container</param>
        public VPS7CompileControllerContainer( IVPCompileManagerOwner owner)
        {
            _functions = new Dictionary<EVPS7CompilerType, IVPCompiler>();
            CompilerOwner = owner;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="VPS7CompileControllerContainer" /> class.
        /// </summary>
        /// <param name="owner">The owner object of this container</param>
        /// <param name="configuration">Compiler configuration used to register new compiler libraries</param>
        public VPS7CompileControllerContainer(IVPCompileManagerOwner  owner, IVPConfiguration configuration)
        {
            _functions = new Dictionary<EVPS7CompilerType, IVPCompiler>();
            CompilerOwner = owner;
            // A null configuration leaves the container empty rather than failing construction.
            if (configuration != null) Add(configuration);
        }
        #endregion

        #region private function InvaokeError(...
        private void InvokeError(object sender, VPS7CompilerException error)
        {
            // Without an owner the registration error is dropped silently.
            if (CompilerOwner != null)
                CompilerOwner.OnNotifyMessage(sender, error);
        }
        #endregion
        #region public function IsLibaryRegistered ...

        /// <summary>
        ///     Determines whether a compile controller of the specified code language is registered.
        /// </summary>
        /// <param name="codeLanguage">The code language</param>
        /// <returns>
        ///     <c> true </c>
        ///     o.k; <c> false </c> error
        /// </returns>
        public bool IsLibaryRegistered(EVPS7CompilerType codeLanguage)
        {
            return _functions.ContainsKey(codeLanguage);
        }

        #endregion

        #region public function Add ...

        /// <summary>
        ///     Register a new compile controller of specified code language.
        /// </summary>
        /// <param name="codeLanguage">The code language</param>
        /// <param name="function">The compile function object</param>
        /// <returns> 
        ///    <c> true </c> o.k; 
        ///    <c> false </c> error 
        /// </returns>
        /// <remarks>
        ///     Multiple invokation with the same code language overrides the registration. The behaviour
        ///     is equal to an update
        /// </remarks>
        public bool Add(EVPS7CompilerType codeLanguage, IVPCompiler function)
        {
            // A null compiler is rejected; no entry is created or replaced.
            if (function == null) return false;

            // The owner is assigned only on first registration; a replacing compiler keeps
            // whatever owner it already had.
            if (!IsLibaryRegistered(codeLanguage))
            {
                function.CompilerOwner = CompilerOwner;
                _functions.Add(codeLanguage, function);
            }

            // This overwrites the entry just added on first registration and replaces it on later
            // ones, which gives the update behaviour described above.
            _functions[codeLanguage] = function;
            return true;
        }
        /// <summary>
        ///     Register a new custom compile controller or maintain a list of custom compile controllers defined
        ///     by a configuration item (<see cref="IVPConfigurationNode" />)
        /// </summary>
        /// <param name="configurationNode">The configuration node specifying a custom compile controller</param>
        /// <returns>
        ///    <c> true </c> o.k; 
        ///    <c> false </c> error 
        /// </returns>
        /// <remarks>
        ///     <code>
        ///         <add 
        ///               assembly="..\..\bin\Pelnolia.S7System.S7CompilerNet.dll" 
        ///               bibliothek="Pelnolia.S7System.S7Compiler.Net.InterfaceCompileController" 
        ///               type="CS" 
        ///               name="VPCompileControllerCS" /
        ///              >
        ///     </code>
        /// </remarks>
        public bool Add(IVPConfigurationNode configurationNode)
        {
            // An empty node, or a null one, counts as success.
            var result = true;

            // Sub-nodes are registered before this node, and the non-short-circuit & makes every
            // sub-node be attempted even after one fails.
            if (configurationNode != null)
            {
                //add the sub nodes
                result = configurationNode.Nodes.Aggregate(true,
                    (current, subNode) => (current & Add(subNode)));

                //add the configuration node
                var assembly = string.Empty;
                var interfaceCc = string.Empty;
                var name = string.Empty;
                var type = string.Empty;

                // Attribute keys are matched case-sensitively, and unknown keys are ignored; an
                // attribute given twice keeps its last value.
                foreach (var attribut in configurationNode.Attributes)
                {
                    switch (attribut.Key)
                    {
                        case "assembly":
                            assembly = attribut.Value.ToString();
                            break;

                        case "bibliothek":
                            interfaceCc = attribut.Value.ToString();
                            break;

                        case "name":
                            name = attribut.Value.ToString();
                            break;

                        case "type":
                            type = attribut.Value.ToString();
                            break;
                    }
                }
                // Assembly and type name are both required to load the plug-in; name and type are
                // optional here.
                if (String.IsNullOrEmpty(assembly) || String.IsNullOrEmpty(interfaceCc))
                {
                    var error = new VPS7CompilerException(this, "::Add",
                        EVPS7CompilerExceptionCode.RegisterCompilerLibraryNotFound);
                    error.MessageDetail = String.Format("Name: {0} \n" +
                                                        "Assembly: {1} \n" +
                                                        "Interface: {2}", name, assembly, interfaceCc);

                    InvokeError(this, error);

                    result = false;
                }
                else // try to create a new custom compile controller
                {
                    try {
                        // Loads the type by assembly display name and type name and needs a public
                        // parameterless constructor; the unwrapped object must implement
                        // IVPCompiler or an InvalidCastException escapes, since it is not caught
                        // below.
                        var cc =
                            (IVPCompiler)Activator.CreateInstance(assembly, interfaceCc).Unwrap();
                        if (cc != null)
                        {
                            cc.TagName = name;

                            // select the compiler type
                            EVPS7CompilerType codeLanguage;
                            // A type that does not parse as EVPS7CompilerType disposes the created
                            // compiler and reports an error.
                            if (Enum.TryParse(type,true, out codeLanguage))
                            {
                                // The created compiler is not disposed if registration replaces an
                                // existing one.
                                result &= Add(codeLanguage, cc);
                            }
                            else
                            {
                                var disposable = cc as IDisposable;
                                if (disposable != null) disposable.Dispose();

                                var error = new VPS7CompilerException(this, "::Add",
                                    EVPS7CompilerExceptionCode.RegisterCompilerLibraryFailed);
                                error.MessageDetail = String.Format("Name: {0} \n" +
                                                                    "Assembly: {1} \n" +
                                                                    "Interface: {2} \n" +
                                                                    "Type: {3}", name, assembly, interfaceCc, type);

                                InvokeError(this, error);

                                result = false;
                            }
                        }
                        else // free a corrupt compile controller
                        {
                            var error = new VPS7CompilerException(this,"::Add",
                                EVPS7CompilerExceptionCode.RegisterCompilerLibraryFailed);
                            error.MessageDetail = String.Format("Name: {0} \n" +
                                                                "Assembly: {1} \n" +
                                                                "Interface: {2}", name, assembly, interfaceCc);

                            InvokeError(this, error);

                            result = false;
                        }
                    }
                    catch (TypeLoadException ex)
                    {
                        // Each load failure is reported to the owner and turns the result false
                        // rather than propagating; other exception types still escape.
                        InvokeError(this,
                            new VPS7CompilerException(this,"::Add",ex.Message, ex));
                        result = false;
                    }
                    catch (System.MissingMethodException ex)
                    {
                        InvokeError(this,
                            new VPS7CompilerException(this, "::Add", ex.Message, ex));
                        result = false;
                    }
                    catch (System.MethodAccessException ex)
                    {
                        InvokeError(this,
                            new VPS7CompilerException(this, "::Add", ex.Message, ex));
                        result = false;
                    }
                    catch (System.MemberAccessException ex)
                    {
                        InvokeError(this,
                            new VPS7CompilerException(this, "::Add", ex.Message, ex));
                        result = false;
                    }
                    catch (System.IO.FileNotFoundException ex)
                    {
                        InvokeError(this,
                            new VPS7CompilerException(this, "::Add", ex.Message, ex));
                        result = false;
                    }
                    catch (ArgumentNullException ex)
                    {
                        InvokeError(this,
                            new VPS7CompilerException(this, "::Add", ex.Message, ex));
                        result = false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        ///     Register a new custom compile controller or maintain a list of custom compile controllers defined
        ///     by a configuration item (<see cref="IVPConfigurationNode" />)
        /// </summary>
        /// <param name="configuration">The list of custom compile controllers defined by a configuration item</param>
        /// <returns>
        ///    <c> true </c> o.k; 
        ///    <c> false </c> error 
        /// </returns>
        public bool Add(IVPConfiguration configuration)
        {
            if (configuration == null) return false;
            // Individual node results are ignored; true means only that a configuration was
            // supplied.
            foreach(var node in configuration.Content)
                Add(node);

            return true;
        }
        #endregion

        #region public function Clear ...
        /// <summary>
        ///     Clears this instance.
        /// </summary>
        /// <remarks>
        /// and removes all registered compile controllers in the current container.
        /// </remarks>
        public void Clear()
        {
            // Keys are copied first because Remove changes the dictionary during the loop.
            foreach (var function in _functions.Keys.ToList())
            {
                // freie the nested compile controller module
                ((IDisposable)_functions[function]).Dispose();
                // Each compiler must implement IDisposable, otherwise the cast throws
                // InvalidCastException and the remaining entries stay registered.
                Remove(function);
            }
        }
        #endregion
        #region public function Remove ...
        /// <summary>
        ///     Removes the specified <see cref="IVPCompiler" /> compiler by its code language (<see cref="EVPS7CompilerType" />).
        /// </summary>
        /// <param name="codeLanguage">The code language.</param>
        public void Remove(EVPS7CompilerType codeLanguage)
        {
            // The check keeps a missing language a no-op; Dictionary.Remove would also just return
            // false.
            if (!IsLibaryRegistered(codeLanguage)) return;

            _functions.Remove(codeLanguage);
        }
        #endregion
    }
}
