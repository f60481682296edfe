/*
 * Handles synchronous compile requests for a compiler of type Sdb. Call forwards only the Compile
 * action to the private Compile method. Compile builds a binary stream from the argument's source,
 * lets the owning project's external compiler provider compile the same arguments, and reports the
 * outcome through InvokeCompilerMessage. Success depends only on whether the binary stream is
 * non-null, and every failure path, including exceptions, yields false.
 */
using System.Threading.Tasks;
using Pelnolia.S7System.CompilerManagement.Arguments;
using Pelnolia.S7System.CompilerManagement.Enumeration;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Compiler.Base;
using Pelnolia.S7System.S7Compiler.Exception;
using Pelnolia.S7System.S7Compiler.Languages;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.S7Compiler.Controller
{
    public class VPS7CompileControllerHwConfig : VPS7ControllerBase
    {
        #region Construction and Destructions
        public VPS7CompileControllerHwConfig()
        {
            this.Type = EVPS7CompilerType.Sdb;
        }
        #endregion

        #region Public Methods
        private bool Compile(VPCompilerCompileArguments arg)
        {
            try
            {
                // A missing source is reported as an instance failure with a null Identifier, and
                // the method returns false before any binary is built.
                if (arg.Source == null)
                {
                    this.InvokeCompilerMessage(new VPS7CompilerException(this, "::Compile",
                            EVPS7CompilerExceptionCode.BlockCompileInstanceFailed)
                    {
                        Identifier = arg.Source,
                        OutputSourceCaption = this.GetOutputCaption(arg.Source)
                    });

                    return false;
                }

                byte[] binary = arg.Source.CreateBinaryStream();
                // A missing owner or project only skips the external provider step.
                var project = arg.Source?.ItemOwner?.OwnerProject;
                if (project == null)
                { }
                else
                {
                    // The provider's result is not used here; success below depends on the binary
                    // built above.
                    project.ExternalCompilerProvider?.Compile(arg);
                }

                if (binary != null)
                {
                    // The length shown is read from the source's Stream. Device is the owner three
                    // levels above the source, or null if that owner is not an IVPDevice.
                    this.InvokeCompilerMessage(new VPS7CompilerException(this, "::Compile",
                            VPS7SystemCompilerLanguageManager.Instance.GetText(802, "@Kompilierung des Baustein erfolgreich abgeschlossen."),
                            CreateDebugBinaryException(binary, null))
                    {
                        Type = EVPErrorTypes.Info,
                        Identifier = arg.Source,
                        MessageDetail = $"{VPS7SystemCompilerLanguageManager.Instance.GetText(807, "@Länge")}: {arg.Source.Stream.Length} {VPS7SystemCompilerLanguageManager.Instance.GetText(808, "@Byte(s)")}",
                        OutputSourceCaption = this.GetOutputCaption(arg.Source),
                        Device = arg.Source.ItemOwner.ItemOwner.ItemOwner as IVPDevice
                    });

                    return true;
                }

                // A null binary is stored in arg.Error for the caller, reported, and then falls
                // through to return false.
                arg.Error = new VPS7CompilerException(this, "::Compile",
                        EVPS7CompilerExceptionCode.BlockCompileFailed)
                {
                    Identifier = arg.Source,
                    OutputSourceCaption = this.GetOutputCaption(arg.Source),
                    Device = arg.Source.ItemOwner.ItemOwner.ItemOwner as IVPDevice
                };

                this.InvokeCompilerMessage(arg.Error);
            }
            catch (System.Exception h)
            {
                // Exceptions are reported with their message instead of propagating.
                this.InvokeCompilerMessage(new VPS7CompilerException(this, "::Compile", h.Message, h)
                {
                    Identifier = arg.Source,
                    OutputSourceCaption = this.GetOutputCaption(arg.Source)
                });
            }

            return false;
        }

        public override bool Call(IVPCompilerCallArguments arg)
        {
            var action = arg.Action;

            // Short-circuit evaluation runs Compile only for the Compile action. An argument of
            // another type reaches Compile as null.
            return (action == EVPCompilerAction.Compile) &&
                this.Compile(arg as VPCompilerCompileArguments);
        }

        public override Task<bool> CallAsync(IVPCompilerCallArguments arg)
        {
            // This controller supports only the synchronous Call.
            throw new System.NotSupportedException();
        } 
        #endregion
    }
}
