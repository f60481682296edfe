using System;

using Pelnolia.S7System.Interfaces;
using Pelnolia.VPSystem.VPException;
using Pelnolia.S7System.S7Compiler.Base;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.S7Compiler.Languages;
using Pelnolia.S7System.CompilerManagement.Arguments;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.S7System.S7Compiler.Exception;
using Pelnolia.S7System.CompilerManagement.Errors;
using Pelnolia.S7System.CompilerManagement.Enumeration;

namespace Pelnolia.S7System.S7Compiler.Controller
{
	public partial class VPS7DisassembleControllerHwConfig : VPS7ControllerBase
	{
		public VPS7DisassembleControllerHwConfig()
			: base()
		{
			this.Type = Pelnolia.S7System.Enumeration.EVPS7CompilerType.DisassembleSdb;
		}

		/// <summary>
		/// Only Disassemble is handled here. Any other action returns false. A mismatched argument
		/// type is passed on as null because of the "as" cast.
		/// </summary>
		public override bool Call(IVPCompilerCallArguments arg)
		{
			switch (arg.Action)
			{
				case EVPCompilerAction.Disassemble:
					return this.Disassemble(arg as VPCompilerDisassembleArguments);
			}
			return false;
		}

		/// <summary>
		/// Loads the system data block binary into the source block, the reverse of the hardware
		/// configuration compile. A missing source or binary, or a binary that does not load,
		/// is reported and yields false.
		/// </summary>
		private bool Disassemble(VPCompilerDisassembleArguments arg)
		{
			if (arg == null)
				return false;
			if (arg.Source != null && arg.BinaryStream != null && arg.Source.LoadBinaryStream(arg.BinaryStream))
				return true;
			arg.Error = new VPS7CompilerException(this, "::Disassemble", EVPS7CompilerExceptionCode.BlockReCompileInitFailed)
			{
				OutputSourceCaption = GetOutputCaption(arg.Source)
			};
			InvokeCompilerMessage(arg.Error);
			return false;
		}

		/// <summary>
		/// This controller has no asynchronous path, so every call throws.
		/// </summary>
		public override System.Threading.Tasks.Task<bool> CallAsync(IVPCompilerCallArguments arg)
		{
			throw new System.NotSupportedException();
		}
	}
}
