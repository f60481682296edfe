/*
 * Drives an external SCL compiler wrapper that turns SCL code units into STL, then hands the
 * result to the AWL compile controller for the block compile or registration. Call and CallAsync
 * dispatch by action, and the compile, register and mapping requests go through RunCompilerAction,
 * which opens a wrapper context handle, runs one step and always exits that handle. CompileToAwl
 * is the shared pipeline: it feeds symbols, the system and user interfaces and the SCL meta source
 * to the wrapper, reads back STL, rewrites block calls and stores the STL on the code unit.
 * Compile and Register share one write lock, and wrapper messages become chained exceptions whose
 * lines are relative to the user's code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Pelnolia.S7System.CompilerManagement.Arguments;
using Pelnolia.S7System.CompilerManagement.Enumeration;
using Pelnolia.S7System.CompilerManagement.Errors;
using Pelnolia.S7System.CompilerManagement.Factory;
using Pelnolia.S7System.CompilerManagement.Interface;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.Extension.Compiler;
using Pelnolia.S7System.Extension.Element;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Block;
using Pelnolia.S7System.S7Compiler.Base;
using Pelnolia.S7System.S7Compiler.Exception;
using Pelnolia.S7System.S7Compiler.Languages;
using Pelnolia.S7System.Types;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CompilerManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes.Constants;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.S7Compiler.Controller
{
	/// <summary>
	/// Compilercontroller für die SCL-Compilerwrapperschnittstelle
	/// </summary>
	public class VPS7CompileControllerScl : VPS7ControllerBase<IVPCompilerWrapperSCL>, IVPCompilerScl
	{
		protected readonly StringBuilder CompilerErrorMessageBuilder = new StringBuilder(2000);

		/// <summary>
		/// Recursion-capable lock shared by Compile and Register, so the two never run at the same
		/// time on one controller; both wait at most one second for it.
		/// </summary>
		private readonly VPCriticalSection _compilerLock =  new VPCriticalSection(LockRecursionPolicy.SupportsRecursion);

		/// <summary>
		/// Looked up from CompilerManager on every access, for the same owner and the Awl compiler
		/// type. The "as" cast yields null if the registered controller is of another type.
		/// </summary>
		private VPS7CompileControllerAwl AWLCompileController => CompilerManager.GetCompileControllerByType(CompilerOwner as VPItem, (int)EVPS7CompilerType.Awl) as VPS7CompileControllerAwl;


		public VPS7CompileControllerScl()
		{
			Handle = InvalidHandle;
			Type = EVPS7CompilerType.Scl;
			// The wrapper comes from the factory for the SCL compiler type, and every later step
			// talks to the external compiler through it.
			Wrapper = VPWrapperFactory.Instance.CreateWrapperInstance(EVPCompilerWrapperType.S7CompilerScl) as IVPCompilerWrapperSCL;
			SystemInterfaceBuffer = new StringBuilder();
			UserInterfaceBuffer = new StringBuilder();
			InterfaceErrors = new List<VPCompilerErrorItem>();

			// Keeps the wrapper's message language in step with the application language.
			// OnDispose unregisters with the same manager, key and handler, so these three must
			// stay identical in both places.
			VPDynamicEventManager.Instance.RegisterHandler(VPLanguageManager.Instance, "{6C4ED2A3-3299-4D65-98D5-C13877347063}", OnLanguageChange);
		}

		/// <summary>
		/// Dispose
		/// </summary>
		protected override void OnDispose()
		{
			// Cleanup errors are reported to the debug provider instead of being thrown, and
			// base.OnDispose runs in every case.
			try
			{
				SystemInterfaceBuffer.Clear();
				UserInterfaceBuffer.Clear();
				InterfaceErrors.Clear();

				VPDynamicEventManager.Instance.UnregisterHandler(VPLanguageManager.Instance, "{6C4ED2A3-3299-4D65-98D5-C13877347063}", OnLanguageChange);
			}
			catch (System.Exception exc)
			{
				VPDebugProvider.Fail(exc.Message);
			}
			finally
			{
				base.OnDispose();
			}
		}
		

		#region [ Interfacemethodes ]

		/// <summary>
		/// Opens a wrapper context. On success the new handle is stored in arg.ContextHandle for
		/// the later steps, and STL output is pointed at a "_SCLCompileTemp" folder below the temp
		/// directory. A refused connect sets arg.Error, reports it and returns false. The result is
		/// whether the argument now holds a valid handle.
		/// </summary>
		public override bool Connect(IVPCompilerArgument arg)
		{
			try
			{
				int handle;
				if (!Wrapper.Connect(out handle))
				{
					arg.Error = new VPS7CompilerException(this, "::Connect", EVPS7CompilerExceptionCode._StartIndex) { OutputSourceCaption = GetOutputCaption(arg.ErrorSource) };
					InvokeCompilerMessage(arg.Error);
					return false;
				}

				arg.ContextHandle = handle;
				Wrapper.OutputPath = Path.Combine(VPFileManager.Instance.BasePathToTempDir, "_SCLCompileTemp");
			}
			catch (System.Exception exc)
			{
				arg.Error = new VPSclCompilerException(this, "::Connect", exc.Message, exc) { OutputSourceCaption = TagName };
				InvokeCompilerMessage(arg.Error);
			}
			return arg.ContextHandle != InvalidHandle;
		}

		/// <summary>
		/// Connects, runs the action with the fresh handle, and exits that handle in the finally
		/// block even when the action throws. If Connect fails the action never runs and false is
		/// returned.
		/// </summary>
		private bool RunCompilerAction(IVPCompilerArgument arg, Func<int, bool> action)
		{
			if (!Connect(arg))
			{
				return false;
			}
			var handle = arg.ContextHandle;

			try
			{
				return action.Invoke(handle);
			}
			finally
			{
				Disconnect(handle);
			}
		}

		private void Disconnect(int handle)
		{
			// A handle that was never opened is skipped. Exit failures are reported as compiler
			// messages rather than thrown, so the caller's result survives a failed exit.
			if (handle == InvalidHandle)
			{
				return;
			}
			try
			{
				Wrapper.Exit(handle);
			}
			catch (System.Exception exc)
			{
				InvokeCompilerMessage(new VPS7CompilerException(this, "::Disconnect", exc.Message, exc) { OutputSourceCaption = TagName });
			}
		}

		/// <summary>
		/// Translates only, without the AWL compile. The SCL-to-STL line and variable mappings are
		/// stored only when the translation returned a clean result.
		/// </summary>
		private bool CreateSclToStlLineMapping(VPCompilerSclToStlLineMappingArguments arg)
		{
			return RunCompilerAction(arg, (handle) =>
			{
				EVPS7CompilerExceptionCode errorCode;
				if (CompileToAwl(arg, out errorCode))
				{
					SetSclToAwlMappingInfo(arg, arg.ContextHandle);
					return true;
				}
				return false;
			});
		}

		/// <summary>
		/// This path connects and exits the context handle after the action returns.
		/// </summary>
		private bool CreateStlAscii(VPCompilerStlAsciiArguments arg)
		{
			return RunCompilerAction(arg, (handle) =>
			{
				EVPS7CompilerExceptionCode errorCode;
				if (!CompileToAwl(arg, out errorCode))
				{
					return false;
				}

				return true;
			});
		}

		/// <summary>
		/// Compilieren eines SequenceEditors 
		/// </summary>
		/// <param name="arg">Argumentatenobjekt</param>
		/// <returns>true = Kompilieren erfolgreich, false = Fehler</returns>
		private bool Compile(VPCompilerCompileSclArguments arg)
		{
			// Fehlermeldungen im Outputfenster löschen
			try
			{
				// Clears the controller's own output, the source's output and the source's output
				// for a second key, then empties InterfaceErrors. Failures here are ignored so
				// that a cleanup problem never blocks compiling.
				ClearOutput(TagName);
				ClearOutput(GetOutputCaption(arg.Source));
				ClearOutput(GetOutputCaption(arg.Source), "{EFC7B562-EED2-4FB8-A729-FB7E3C887BCF}");
				InterfaceErrors.Clear();
			}
			catch (System.Exception)
			{}
		
			try
			{
				// If the lock is not free within 1000 ms, the method falls through and returns
				// false without any message.
				if (_compilerLock.TryEnterWriteLock(1000))
				{
					try
					{
						// The monitoring flag set during the AWL step needs
						// IVPS7BlockMonitoringOwner. A source without it is reported as a failed
						// block compile instance.
						var blockMonitoringOwner = arg.Source as IVPS7BlockMonitoringOwner;
						if (blockMonitoringOwner == null)
						{
							InvokeCompilerMessage(new VPSclCompilerException(this, "::Compile", EVPS7CompilerExceptionCode.BlockCompileInstanceFailed) { Identifier = arg.Source, OutputSourceCaption = GetOutputCaption(arg.Source) });
							return false;
						}

						// (re)set compile states
						arg.Source.HasCompileError = false;
						arg.Source.HasCompileWarning = false;
						
						// SCL compile needs iec list content, but iec list might not be generated yet
						if (CompilerOwner.IecListGenerationRequired)
						{
							// Emptying SystemInterfaceBuffer makes the next CreateInterfaceStream
							// call in CompileToAwl build the system interface again, this time
							// with the refreshed IEC cache.
							CompilerOwner.InitializeIecLibraryCache();
							SystemInterfaceBuffer.Clear();	// SystemInterfaceBuffer contains compiled interface, re-generate it below (DATP-7086)
						}

						return RunCompilerAction(arg, (handle) =>
						{
							EVPS7CompilerExceptionCode errorCode;
							bool bResult = false;
							// The AWL stage runs only after a clean translation.
							// InProgressSclCompiling is true while the AWL block cache is cleared
							// and the STL is compiled through Call with the Compile action, which
							// forwards to the AWL controller.
							if (CompileToAwl(arg, out errorCode))
							{
								try
								{
									blockMonitoringOwner.InProgressSclCompiling = true;
									AWLCompileController.ClearBlockCache(VPCompilerArgumentFactory.CreateCallArgument(arg.Source, EVPCompilerAction.ClearBuffer) as VPCompilerCompileBufferArguments);
									if (Call(new VPCompilerCompileArguments(arg.Source, false)))
									{
										bResult = true;
									}
								}
								finally
								{
									// In the finally block, so the mapping lists are refreshed
									// whenever the translation succeeded, even if the AWL compile
									// failed or threw.
									SetSclToAwlMappingInfo(arg, handle);
									blockMonitoringOwner.InProgressSclCompiling = false;
								}
							}

							if (!bResult)
							{
								// errorCode still holds the stage or result that CompileToAwl
								// reported. PopulateErrorsIfAny acts only when the wrapper holds
								// messages for this handle.
								PopulateErrorsIfAny(arg, handle, errorCode, EVPCompilerAction.Compile);
							}
							return bResult;
						});
					}
					finally
					{
						_compilerLock.ExitWriteLock();
					}
				}
			}
			catch (LockRecursionException)
			{
				// ignore
			}
			catch (System.Exception exc)
			{
				InvokeCompilerMessage(new VPSclCompilerException(this, "::Compile", exc.Message, exc) { Identifier = arg.Source, OutputSourceCaption = GetOutputCaption(arg.Source) });
			}		

			return false;
		}

		/// <summary>
		/// Turns wrapper messages into one exception set on arg.Error. Only entries with
		/// ErrorNumber above zero become arg.CompilerErrors, and they are chained so that each
		/// detail wraps the one before; with errors A, B, C, the outermost is C, wrapping B, which
		/// wraps A. The chain starts from CreateDebugMetaStreamException, which returns null, so
		/// with no positive-numbered entries no details are attached.
		/// </summary>
		private void PopulateErrorsIfAny(VPCompilerBaseArguments arg, int handle, EVPS7CompilerExceptionCode errorCode, EVPCompilerAction compilerAction)
		{
			if (!Wrapper.HasAnyErrors(handle))
			{
				return;
			}

			// InterfaceErrors keeps every message from the last failing call, including entries
			// with non-positive error numbers.
			InterfaceErrors.Clear();
			InterfaceErrors.AddRange(Wrapper.GetLastCompilerErrors(handle));

			var innerExceptions = CreateDebugMetaStreamException((IVPCodeUnit)arg.Source);
			arg.CompilerErrors.AddRange(InterfaceErrors.Where(err => err.ErrorNumber > 0));
			if (arg.CompilerErrors.Count > 0)
			{
				innerExceptions = CreateInnerErrorDetail(arg.CompilerErrors[0], arg.Source, innerExceptions);
				for (int index = 1; index < arg.CompilerErrors.Count; index++)
				{
					innerExceptions = CreateInnerErrorDetail(arg.CompilerErrors[index], arg.Source, innerExceptions);
				}
			}

			arg.Error = new VPSclCompilerException(this, "::" + compilerAction, errorCode, innerExceptions)
			{
				Identifier = arg.Source,
				Index = 1,
				OutputSourceCaption = GetOutputCaption(arg.Source),
				ModelSource = arg.Source,
				Device = arg.Source.GetCpuDeviceOwner()
			};
			// The exception is downgraded to a warning when the wrapper reports messages but no
			// hard error.
			if (!Wrapper.HasError(handle))
			{
				arg.Error.Type = EVPErrorTypes.Warning;
			}

			if (innerExceptions != null)
			{
				// With details attached, the top exception gets the localized expand hint text.
				// For translation failures it takes its column and network from the outermost,
				// last-chained detail.
				arg.Error.MessageDetail = VPS7SystemCompilerLanguageManager.Instance.GetText(1073751864, "@Expand message to show more information");
				if (errorCode == EVPS7CompilerExceptionCode.SclTranslateException)
				{
					var exc = (VPS7CompilerException)arg.Error;
					// The column and network come from the inner exception. The line, already
					// mapped to the user's source, is taken only when it is positive.
					if (innerExceptions.Line > 0)
					{
						exc.Line = innerExceptions.Line;
					}
					exc.Column = innerExceptions.Column;
					exc.Network = innerExceptions.Network;
				}
				//Messages werden durch die Innerexceptions befüllst
				arg.FlushError();
			}
			InvokeCompilerMessage(arg.Error);
		}

		/// <summary>
		/// Stores the wrapper's SCL-to-STL line mapping, sized by the line count of the source's
		/// AsciiStream, and its SCL-line-to-variable mapping on the code unit.
		/// MappingListsInitialized is set last, only after both lists were assigned. Both casts
		/// throw if the source lacks the interfaces.
		/// </summary>
		private void SetSclToAwlMappingInfo(IVPCompilerCallArguments arg, int handle)
		{
			var monitoringExtensible = (IVPSclCodeUnitMonitoringExtension)arg.Source;
			var linesOfStream = arg.Source.AsciiStream.ExtractLinesOfStream(VPEncodings.CompilerEncoding).Count;
			monitoringExtensible.SclToStlLineMappingList = Wrapper.GetSclToStlLineMappingList(handle, linesOfStream).Value;
			monitoringExtensible.SclLineToVariableMappingList = Wrapper.GetSclLineToVariablesMapping(handle).Value;
			monitoringExtensible.MappingListsInitialized = true;
		}

		/// <summary>
		/// Same lock, connect and translate pattern as Compile, but the STL is registered through
		/// the AWL controller. Errors here go through Flush rather than InvokeCompilerMessage, and
		/// a null source fails before any wrapper context is opened.
		/// </summary>
		public bool Register(VPCompilerRegisterArguments arg)
		{
			try
			{
				if (_compilerLock.TryEnterWriteLock(1000))
				{
					try
					{
						if (arg.Source == null)
						{
							arg.Error = new VPS7CompilerException(this, "::Register", EVPS7CompilerExceptionCode.BlockRegisteringInstanceFailed) { Identifier = TagName, Index = 0, OutputSourceCaption = TagName };
							Flush(arg.Error);
							return false;
						}

						return RunCompilerAction(arg, (handle) =>
						{
							EVPS7CompilerExceptionCode errorCode;
							bool bResult = false;
							if (CompileToAwl(arg, out errorCode))
							{
								// A direct cast: a source without IVPS7BlockMonitoringOwner
								// throws, and the outer handler reports that as a register error.
								var monitoringExtensible = (IVPS7BlockMonitoringOwner)arg.Source;
								try
								{
									monitoringExtensible.InProgressSclCompiling = true;
									if (AWLCompileController.Register(arg))
									{
										bResult = true;
									}
								}
								finally
								{
									monitoringExtensible.InProgressSclCompiling = false;
								}
							}
							if (!bResult)
							{
								PopulateErrorsIfAny(arg, handle, errorCode, EVPCompilerAction.Register);
							}
							return bResult;
						});
					}
					finally
					{
						_compilerLock.ExitWriteLock();
					}
				}
			}
			catch (LockRecursionException)
			{
			}
			catch (System.Exception exc)
			{
				arg.Error = new VPS7CompilerException(this, "::Register", exc.Message, exc) { Identifier = arg.Source, Index = 0, OutputSourceCaption = GetOutputCaption(arg.Source) };
				Flush(arg.Error);
			}
			return false;
		}

		/// <summary>
		/// Needs arg.ContextHandle from a prior Connect. errorCode is set before each stage, so a
		/// false return names the stage that failed: symbols, interfaces, translation or STL
		/// read-back. Any exception is reported and mapped to the symbols stage code. Only an
		/// error-free result returns true.
		/// </summary>
		private bool CompileToAwl(IVPCompileAsciiArgument arg, out EVPS7CompilerExceptionCode errorCode)
		{
			var handle = arg.ContextHandle;
			try
			{
				#region [ Create symbol stream for compiler ]
				errorCode = EVPS7CompilerExceptionCode.SclWriteSymbolsException;

				Wrapper.SetLanguage(Handle, VPS7TokenProvider.SelectedMnemonic);
				// The stream name is the source's string form plus a prefix and extension; a
				// source formatting as X gives "SymbolsX.seq", then "SysIFX.ifs", "UserIFX.ifo"
				// and "X.scl".
				var symbolName = string.Format("Symbols{0}{1}", arg.Source, ".seq");
				if (!this.CreateSymbolStream() || !Wrapper.SetSymbols(handle, symbolName, SymbolBuffer))
				{
					return false;
				}
				#endregion


				#region [ Create interface stream for compiler ]
				errorCode = EVPS7CompilerExceptionCode.SclWriteInterfaceException;
				//Engine interface übergeben
				symbolName = string.Format("SysIF{0}{1}", arg.Source, ".ifs");
				var code = (IVPCodeUnit)arg.Source;
				// Each interface step first checks whether the handle already carries a hard
				// error, so a problem from an earlier stage stops the pipeline.
				if (Wrapper.HasError(handle) || !this.CreateInterfaceStream(code, true) || !Wrapper.SetInterfaces(handle, symbolName, SystemInterfaceBuffer, true))
				{
					return false;
				}

				//User interface übergeben
				symbolName = string.Format("UserIF{0}{1}", arg.Source, ".ifo");
				if (Wrapper.HasError(handle) || !this.CreateInterfaceStream(code, false))
				{
					return false;
				}

				// A rejected user interface is not fatal: its messages are reported as per-block
				// warnings and translation goes on.
				if (!Wrapper.SetInterfaces(handle, symbolName, UserInterfaceBuffer, false))
				{
					CreateInterfaceWarnings(arg, errorCode, handle);
				}
				#endregion

				//scl übergeben
				errorCode = EVPS7CompilerExceptionCode.SclTranslateException;
				symbolName = string.Format("{0}{1}", arg.Source, ".scl");
				var sclStream = "";
				// The SCL handed to the wrapper is the code unit's MetaAsciiStream, which
				// CreateMetaSource builds first.
				if (!code.CreateMetaSource() || !Wrapper.TranslateSclToStl(handle, symbolName, code.MetaAsciiStream, sclStream))
				{
					return false;
				}

				errorCode = EVPS7CompilerExceptionCode.SclReadStlException;
				var stlSource = new StringBuilder();
				if (!Wrapper.GetStlSource(handle, ref stlSource))
				{
					return false;
				}

				// The STL is rewritten for block calls and then both returned through
				// arg.AsciiSource and stored on the code unit.
				arg.AsciiSource = EvaluateBlockReferences(stlSource);

				code.SetAsciiStream(arg.AsciiSource);
				// A successful translation can still report messages. A hard error yields
				// SclCompletedWithErrors, warnings only yield SclTranslateException, and only a clean
				// run returns true.
				errorCode = Wrapper.HasError(handle) ? EVPS7CompilerExceptionCode.SclCompletedWithErrors : Wrapper.HasAnyErrors(handle) ? EVPS7CompilerExceptionCode.SclTranslateException : EVPS7CompilerExceptionCode.S7C_ERROR_KEIN_FEHLER;
			}
			catch (System.Exception exc)
			{
				errorCode = EVPS7CompilerExceptionCode.SclWriteSymbolsException;
				InvokeCompilerMessage(new VPSclCompilerException(this, "::CompileToAwl", exc.Message, exc) { Identifier = arg.Source, OutputSourceCaption = GetOutputCaption(arg.Source) });
			}

			return (errorCode == EVPS7CompilerExceptionCode.S7C_ERROR_KEIN_FEHLER);
		}

		/// <summary>
		/// Groups the wrapper's messages by their Block name and matches each group to a project
		/// code unit whose header block type and number, joined, equal that name ignoring case.
		/// Each matched group becomes a warning chain reported against that block, not the block
		/// being compiled. Messages without a block or with no matching code unit are dropped.
		/// </summary>
		private void CreateInterfaceWarnings(IVPCompileAsciiArgument arg, EVPS7CompilerExceptionCode errorCode, int handle)
		{
			var blockErrorGroup = Wrapper.GetLastCompilerErrors(handle).Where(e => e.Block != null).GroupBy(e => e.Block);
			var eesPackageCodeunits = arg.Source.GetS7Project().GetCodeUnits.CodeUnits.ToList();
			foreach (var blockErrors in blockErrorGroup)
			{
				var blockCodeUnit = eesPackageCodeunits.FirstOrDefault(cu => string.Equals(string.Format("{0}{1}", cu.Header.BlockType, cu.Header.BlockNumber), blockErrors.Key, StringComparison.InvariantCultureIgnoreCase));
				if (blockCodeUnit != null)
				{
					var blockCompileArgument = new VPCompilerCompileSclArguments((S7Block.S7Block)blockCodeUnit);
					// Aggregate starts from null, so the first warning has no inner exception and
					// each later one wraps the previous. All get network 1 and line and column 0.
					var innerExceptions = blockErrors.Aggregate((VPSystemException)null, (currentException, blockError) =>
					{
						var innerException = new VPSclCompilerException(this, blockError.Block, blockError, currentException)
						{
							Network = 1,
							Line = 0,
							Column = 0,
							ModelSource = (IVPItem)blockCodeUnit,
							OutputSourceCaption = GetOutputCaption((IVPItem)blockCodeUnit)
						};
						innerException.Type = EVPErrorTypes.Warning;
						return innerException;
					});

					var compileError = new VPSclCompilerException(this, "::" + EVPCompilerAction.Compile, errorCode, innerExceptions)
					{
						Identifier = blockCompileArgument.Source,
						Index = 1,
						OutputSourceCaption = GetOutputCaption(blockCompileArgument.Source),
						ModelSource = blockCompileArgument.Source,
						Device = blockCompileArgument.Source.GetCpuDeviceOwner()
					};
					compileError.Type = EVPErrorTypes.Warning;
					compileError.MessageDetail = VPS7SystemCompilerLanguageManager.Instance.GetText(1073751864, "@Expand message to show more information");
					blockCompileArgument.Error = compileError;
					InvokeCompilerMessage(blockCompileArgument.Error);
				}
			}
		}

		/// <summary>
		/// Rebuilds the STL line by line. Only block call lines can change; every line is
		/// re-emitted with AppendLine, so line endings follow the builder's newline. Symbolic calls
		/// are resolved against SystemInterfaceBuffer, which CompileToAwl has filled by this point.
		/// </summary>
		private string EvaluateBlockReferences(StringBuilder stlSource)
		{
			var modifiedStlSource = new StringBuilder();
			string[] symbolLines = SystemInterfaceBuffer.ExtractLinesOfStream(VPEncodings.CompilerEncoding).GetLineTextArray();
			var stlLines = stlSource.ExtractLinesOfStream(VPEncodings.CompilerEncoding).GetLineTexts();

			foreach (string line in stlLines)
			{
				var evalString = line;
				if (line.IsBlockCallSequence())
				{
					var lineFragement = line.GetBlockTokenSequence();
					if (!lineFragement.HasSymbolic())
					{
						evalString = CheckProjectContent(lineFragement, lineFragement, line);
					}
					else
					{
						var symLine = line.GetLineSymbolicSegment();
						if (!string.IsNullOrEmpty(symLine))
						{
							var symbolicName = symLine.Replace('"', ' ').Trim();
							// Takes the first system interface line that contains the symbol name
							// anywhere, not only as a whole field.
							var symLinePart = symbolLines.FirstOrDefault(entry => entry.Contains(symbolicName));
							if (!string.IsNullOrEmpty(symLinePart))
							{
								string[] linePartFragment = symLinePart.Split(';');
								// the split character also appears in defines that contain ';' (e.g. npos values), hence the length check
								if (linePartFragment.Length > 2)
								{
									// With three or more fields, the first two are joined by a
									// space as the token sequence. Otherwise the original block
									// token sequence is kept and only the symbolic segment is the
									// text replaced.
									lineFragement = linePartFragment[0] + " " + linePartFragment[1];
								}

								evalString = CheckProjectContent(symLine, lineFragement, line);
							}
						}
					}
				}
				modifiedStlSource.AppendLine(evalString);
			}
			return modifiedStlSource.ToString();
		}

		/// <summary>
		/// Falls eine import iec Funktion verwendet wird, muss diese dem Projekt noch hinzugefügt werden 
		/// </summary>
		/// <param name="replaceToken">zu ersetzendes Sequenz-Token</param>
		/// <param name="tokenSequence">Sequenz-Token</param>
		/// <param name="eval">zu ersetzender Quellcode</param>
		/// <returns>gegebenfalls ersetzter Quellcode</returns>
		private string CheckProjectContent(string replaceToken, string tokenSequence, string eval)
		{
			// Block numbers above 60000 are imported through the owner with the offset removed:
			// 60012 imports 12. If that yields code unit number 7, every occurrence of
			// replaceToken in the line becomes "FC 7". Smaller numbers, or a failed import, leave
			// the line unchanged.
			VPS7BlockType typeInfo = tokenSequence.GetCallTokenInfo();
			if (typeInfo.BlockNumber > 60000)
			{
				var codeUnit = CompilerOwner.ImportIecFunction((ushort)(typeInfo.BlockNumber - 60000)) as IVPCodeUnit;
				if (codeUnit != null)
				{
					eval = eval.Replace(replaceToken, string.Format("FC {0}", codeUnit.Header.BlockNumber));
				}
			}
			return eval;
		}

		/// <summary>
		/// Löscht den Interfacepuffer
		/// </summary>
		/// <param name="bufferArguments">Buffer löschen Argument</param>
		/// <returns>true</returns>
		private bool ClearStreamCache(IVPCompilerTargetArguments bufferArguments)
		{
			// Only SCL-typed arguments clear the interface buffers, yet the result is true for
			// null or other types too. False is returned only when clearing throws, after logging.
			try
			{
				if (bufferArguments != null && bufferArguments.CompilerType == EVPS7CompilerType.Scl)
				{
					SystemInterfaceBuffer.Clear();
					UserInterfaceBuffer.Clear();
				}
				return true;
			}
			catch (System.Exception exc)
			{
				VPLoggingFunctions.Error(this, exc.Message);
			}

			return false;
		}

		private void OnLanguageChange()
		{
			if (Wrapper != null && VPS7SystemCompilerLanguageManager.Instance.ActiveLanguageKey != null)
			{
				Wrapper.SetMessageLanguage(VPS7SystemCompilerLanguageManager.Instance.ActiveLanguageKey.Key);
			}
		}

		/// <summary>
		/// Builds one detail exception on top of the given inner one. Its line is mapped from the
		/// generated meta source back to the user's code, and its network is always 1.
		/// </summary>
		private VPSystemException CreateInnerErrorDetail(VPCompilerErrorItem errorItem, IVPItem source, System.Exception innerException)
		{
			return new VPSclCompilerException(this, errorItem.Block, errorItem, innerException)
			{
				Line = GetUserCodeLineFromGeneratedLine(source as IVPCodeUnit, (uint)errorItem.Line),
				Network = 1,
				ModelSource = source,
				OutputSourceCaption = GetOutputCaption(source)
			};
		}

		private static uint GetUserCodeLineFromGeneratedLine(IVPCodeUnit source, uint sourceLineNr)
		{
			if (source == null || sourceLineNr <= 0)
			{
				return sourceLineNr;
			}

			var stream = source.MetaAsciiStream.ExtractLinesOfStream(VPEncodings.CompilerEncoding);
			var beginLine = stream.FirstOrDefault(ln => ln.Text.StartsWith("BEGIN"));
			var errorLine = stream.FirstOrDefault(ln => ln.Nr == sourceLineNr);
			if (errorLine.Nr <= beginLine.Nr)
			{
				return sourceLineNr;
			}

			return (uint)Math.Abs((long)(errorLine.Nr - beginLine.Nr));
		}

		/// <summary>
		/// Debugging-Content of the MetaAsciiStream may be printed neatly by use of extraction.ExtractLinesOfStream(). Note this preproc. 
		/// </summary>
		private VPSystemException CreateDebugMetaStreamException(IVPCodeUnit source)
		{
			if (source != null)
			{
				_ = source.MetaAsciiStream.Length;
			}
			return null;
		}

		#endregion

		#region [ Properties ]

		/// <summary>
		/// Symbolbuffer, nur für SCL-Compiler
		/// </summary>
		public StringBuilder SymbolBuffer
		{
			get
			{
				// Throws if the owner is not an IVPS7Project. Without an SCL symbol manager, an
				// empty builder is returned, so SetSymbols receives an empty stream.
				var symbolManager = ((IVPS7Project)CompilerOwner).SymbolManagerSclInstance();
				if (symbolManager == null)
				{
					return new StringBuilder();
				}
				return symbolManager.SymbolStreamCache;
			}
		}

		/// <summary>
		/// Buffer für die SCL-Systeminterface
		/// </summary>
		public StringBuilder SystemInterfaceBuffer
		{
			get;
		}

		/// <summary>
		/// Buffer für die SCL-Userinterface
		/// </summary>
		public StringBuilder UserInterfaceBuffer
		{
			get;
		}

		public List<VPCompilerErrorItem> InterfaceErrors
		{
			get;
		}

		#endregion

		#region [ override ]
		/// <summary>
		/// Aufruf der SCL-Compilerfunktionen
		/// </summary>
		/// <param name="arg">Compilerargumente</param>
		/// <returns>true, wenn Aufruf erfolgreich</returns>
		public override bool Call(IVPCompilerCallArguments arg)
		{
			// Every action first runs AdjustLanguage. Compile, syntax, parameter and initial value
			// checks go straight to the AWL controller, while SCL compile, register and mapping
			// requests run here. Unknown actions return false.
			AdjustLanguage();
			switch (arg.Action)
			{
				case EVPCompilerAction.CompileScl:
					return Compile(arg as VPCompilerCompileSclArguments);

				case EVPCompilerAction.Disconnect:
					Disconnect();
					return true;

				case EVPCompilerAction.Register:
					return Register(arg as VPCompilerRegisterArguments);

				case EVPCompilerAction.CreateSclToStlLineMapping:
					return CreateSclToStlLineMapping(arg as VPCompilerSclToStlLineMappingArguments);

				case EVPCompilerAction.CreateStlAscii:
					return CreateStlAscii(arg as VPCompilerStlAsciiArguments);

				case EVPCompilerAction.Compile:
					return AWLCompileController.Compile(arg as VPCompilerCompileArguments);

				// Only the Awl compiler type clears the STL block cache. Null or any other
				// type clears the SCL interface caches.
				case EVPCompilerAction.ClearBuffer:
					var bufferArguments = arg as VPCompilerCompileBufferArguments;
					if (bufferArguments == null || bufferArguments.CompilerType != EVPS7CompilerType.Awl)
					{
						return ClearStreamCache(bufferArguments);
					}
					return AWLCompileController.ClearBlockCache(bufferArguments);

				case EVPCompilerAction.CheckSyntax:
					return AWLCompileController.CheckSyntax(arg as VPCompilerSyntaxCheckArguments);

				case EVPCompilerAction.CheckParameter:
					return AWLCompileController.CheckParameter(arg as VPCompilerParameterCheckArguments);

				case EVPCompilerAction.CheckInitialValue:
					return AWLCompileController.CheckInitialValueOfArray(arg as VPCompilerInitialValueArguments);
			}
			return false;

		}

		/// <summary>
		/// Runs synchronously despite async. Only Register and ClearBuffer are handled, and any
		/// other action returns false.
		/// </summary>
		public override async Task<bool> CallAsync(IVPCompilerCallArguments arg)
		{
			// ClearBuffer routes by the same rule as in Call: only an Awl-typed argument clears
			// the AWL block cache, and null or any other type clears the SCL interface caches.
			AdjustLanguage();
			switch (arg.Action)
			{
				case EVPCompilerAction.Register:
					return Register(arg as VPCompilerRegisterArguments);
				case EVPCompilerAction.ClearBuffer:
					var bufferArguments = arg as VPCompilerCompileBufferArguments;
					return bufferArguments != null && bufferArguments.CompilerType == EVPS7CompilerType.Awl ? AWLCompileController.ClearBlockCache(bufferArguments) : ClearStreamCache(bufferArguments);
			}
			return false;
		}

		#endregion
	}
}
