/*
 * Runs block-status monitoring and line-address lookups for S7 blocks by handing each request to
 * the block-status service carried on the call arguments. Call picks one of three private handlers
 * by action. The prepare handler sends the block's identity, register display flags, line range
 * and calling info, then copies the returned settings buffer and calling info back into the
 * arguments. The parse handler turns raw monitoring data into status lines sorted by line, with
 * empty placeholder lines filling the gaps. The address handler asks for the code address of an
 * absolute line. Each handler signals failure by returning false, and usually also sets arg.Error
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.BuildEnvironment.Contracts;
using Pelnolia.Communication.Core.Interfaces;
using Pelnolia.S7System.CompilerManagement.Arguments;
using Pelnolia.S7System.CompilerManagement.Enumeration;
using Pelnolia.S7System.CompilerManagement.Errors;
using Pelnolia.S7System.Enumeration;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Block;
using Pelnolia.S7System.S7Compiler.Base;
using Pelnolia.S7System.S7Compiler.Exception;
using Pelnolia.S7System.S7Compiler.Languages;
using Pelnolia.VPSystem.VPException;

namespace Pelnolia.S7System.S7Compiler.Controller
{
	public class VPS7CompileControllerMonitoring : VPS7ControllerBase
	{
		public VPS7CompileControllerMonitoring()
		{
			Type = EVPS7CompilerType.Monitoring;
		}

		/// <summary>
		/// Returns true only when the service returns settings and a start line that is not
		/// negative; a null argument or a missing service gives false with no error set.
		/// </summary>
		private bool BlockMonitoringPrepare(VPCompilerBlockStatusPrepareArguments arg)
		{
			if (arg == null)
				return false;
			try
			{
				// The source must be a monitoring owner because the start and end lines are read
				// from it, and the corrected start line is written back to it.
				var block = arg.Source as IVPS7BlockMonitoringOwner;
				if (block == null)
				{
					arg.Error = new VPS7CompilerException(this, "::BlockMonitoringPrepare", EVPS7CompilerExceptionCode.InvalidBlockSource);
					return false;
				}
				var service = arg.BlockStatusService;
				if (service == null)
					return false;

				// The PDU size is set on the service before the settings request is built and
				// sent.
				service.SetPduSize((int)arg.PrepareWithPduSize);

				// The block type goes through S7BlockTypes.Cast and then into EVPBlockType; the
				// calling info is copied field by field into the advanced settings.
				var response = service.CreateBlockStatusSettings(new VPCreateBlockStatusSettingsRequest()
				{
					Block = new VPBlockInformation()
					{
						BlockType = (EVPBlockType)S7BlockTypes.Cast(arg.Source.Header.BlockType),
						BlockNumber = arg.Source.Header.BlockNumber,
					},
					ShowAccumulator2 = arg.MonitoringRequestInfo.ShowAccumulator2,
					ShowAddressRegister1 = arg.MonitoringRequestInfo.ShowAddressRegister1,
					ShowAddressRegister2 = arg.MonitoringRequestInfo.ShowAddressRegister2,
					ShowDataBlockRegister1 = arg.MonitoringRequestInfo.ShowDataBlockRegister1,
					ShowDataBlockRegister2 = arg.MonitoringRequestInfo.ShowDataBlockRegister2,
					ShowStandardRegister = arg.MonitoringRequestInfo.ShowStandardRegister,
					StartLine = block.MonitoringStartLineIndex,
					EndLine = (int)block.MonitoringEndLine,
					AdvancedSettings = new VPAdvancedBlockStatusSettings()
					{
						BlockString = arg.MonitoringCallingInfo.BlockString,
						CallPath = arg.MonitoringCallingInfo.CallPath,
						FirstBlock = arg.MonitoringCallingInfo.FirstBlock,
						FirstBlockAddress = arg.MonitoringCallingInfo.FirstBlockAddress,
						FirstBlockId = arg.MonitoringCallingInfo.FirstBlockId,
						FirstBlockNr = arg.MonitoringCallingInfo.FirstBlockNr,
						GlobalDBNr = arg.MonitoringCallingInfo.GlobalDBNr,
						InstanceDBNr = arg.MonitoringCallingInfo.InstanceDBNr,
						NoCondition = arg.MonitoringCallingInfo.NoCondition,
						OpenDB = arg.MonitoringCallingInfo.OpenDB,
						SecondBlock = arg.MonitoringCallingInfo.SecondBlock,
						SecondBlockAddress = arg.MonitoringCallingInfo.SecondBlockAddress,
						SecondBlockId = arg.MonitoringCallingInfo.SecondBlockId,
						SecondBlockNr = arg.MonitoringCallingInfo.SecondBlockNr,
						ThirdBlock = arg.MonitoringCallingInfo.ThirdBlock,
						ThirdBlockAddress = arg.MonitoringCallingInfo.ThirdBlockAddress,
						ThirdBlockId = arg.MonitoringCallingInfo.ThirdBlockId,
						ThirdBlockNr = arg.MonitoringCallingInfo.ThirdBlockNr,
					}
				});

				// Settings present counts as success: every calling-info field is overwritten with
				// the response's advanced settings, so the arguments end up holding the values the
				// service returned rather than those that were sent.
				if (response?.MonitoringSettings != null)
				{
					arg.MonitoringRawDataBufferLenght = (uint)response.MonitoringSettingsLength;
					arg.MonitoringRawDataBuffer = response.MonitoringSettings;
					arg.MonitoringCallingInfo.BlockString = response.AdvancedSettings.BlockString;
					arg.MonitoringCallingInfo.CallPath = response.AdvancedSettings.CallPath;
					arg.MonitoringCallingInfo.FirstBlock = response.AdvancedSettings.FirstBlock;
					arg.MonitoringCallingInfo.FirstBlockAddress = response.AdvancedSettings.FirstBlockAddress;
					arg.MonitoringCallingInfo.FirstBlockId = response.AdvancedSettings.FirstBlockId;
					arg.MonitoringCallingInfo.FirstBlockNr = response.AdvancedSettings.FirstBlockNr;
					arg.MonitoringCallingInfo.GlobalDBNr = response.AdvancedSettings.GlobalDBNr;
					arg.MonitoringCallingInfo.InstanceDBNr = response.AdvancedSettings.InstanceDBNr;
					arg.MonitoringCallingInfo.NoCondition = response.AdvancedSettings.NoCondition;
					arg.MonitoringCallingInfo.OpenDB = response.AdvancedSettings.OpenDB;
					arg.MonitoringCallingInfo.SecondBlock = response.AdvancedSettings.SecondBlock;
					arg.MonitoringCallingInfo.SecondBlockAddress = response.AdvancedSettings.SecondBlockAddress;
					arg.MonitoringCallingInfo.SecondBlockId = response.AdvancedSettings.SecondBlockId;
					arg.MonitoringCallingInfo.SecondBlockNr = response.AdvancedSettings.SecondBlockNr;
					arg.MonitoringCallingInfo.ThirdBlock = response.AdvancedSettings.ThirdBlock;
					arg.MonitoringCallingInfo.ThirdBlockAddress = response.AdvancedSettings.ThirdBlockAddress;
					arg.MonitoringCallingInfo.ThirdBlockId = response.AdvancedSettings.ThirdBlockId;
					arg.MonitoringCallingInfo.ThirdBlockNr = response.AdvancedSettings.ThirdBlockNr;
					// A negative computed start line is rejected; the message shows the original
					// and computed values, and the block's start index is left unchanged.
					if (response.StartLine < 0)
					{
						arg.Error = new VPS7CompilerException(this, "::BlockMonitoringPrepare", EVPS7CompilerExceptionCode.BlockMonitoringWrongStartLine)
						{
							MessageDetail =
								string.Format("{0} {1}\n{2} {3}",
										VPS7SystemCompilerLanguageManager.Instance.GetText(238, "@Startzeile (Original):"),
										block.MonitoringStartLineIndex,
										VPS7SystemCompilerLanguageManager.Instance.GetText(239, "@Startzeile (Berechnet):"),
										response.StartLine)
						};
						return false;
					}
					// The block adopts the service's start line, for example sent 10 and returned
					// 12 leaves the block at 12.
					block.MonitoringStartLineIndex = response.StartLine;
					return true;
				}
				else if (response != null)
				{
					// When the response has no settings, its compiler errors replace those on the
					// arguments; when the response is null this is skipped and only errors already
					// held are used below.
					arg.ExchangeCompilerErrors(response.CompilerErrorInfos.Select(errorInfo =>
						new VPCompilerErrorInfo()
						{
							BlockType = errorInfo.BlockType,
							BlockNumber = errorInfo.BlockNumber,
							ErrorCode = errorInfo.ErrorCode,
							LineAbsolute = errorInfo.LineAbsolute,
							LineOfNetwork = errorInfo.LineOfNetwork,
							NetworkNumber = errorInfo.NetworkNumber
						}).ToArray());
				}

				// The errors are chained so that each later error wraps the one before, for
				// example E0, E1, E2 gives E2 wrapping E1 wrapping E0, and the last error becomes
				// the outermost.
				VPSystemException innerException = null;
				if (arg.CompilerErrors.Count > 0)
				{
					innerException = CreateInnerErrorDetail(arg.CompilerErrors[0], null);

					for (int errorIndex = 1; errorIndex < arg.CompilerErrors.Count; errorIndex++)
					{
						innerException = CreateInnerErrorDetail(arg.CompilerErrors[errorIndex], innerException);
					}
				}
				arg.Error = new VPS7CompilerException(this, "::BlockMonitoringPrepare", VPS7SystemCompilerLanguageManager.Instance.GetText(1029, "@Die Initialisierung des Bausteinstatus ist fehlgeschlagen"), innerException)
				{
					Identifier = arg.Source,
					Index = 8,
					OutputSourceCaption = base.GetOutputCaption(arg.Source),
				};
				if (innerException != null)
				{
					arg.Error.MessageDetail = innerException.ToShortString();
					// Line and column come from the outermost error, meaning the last in the list;
					// the line is shifted by one only when positive, so 4 becomes 5 and 0 stays
					// unset, while the column is always copied.
					if (innerException.Line > 0)
					{
						((VPS7CompilerException)arg.Error).Line = innerException.Line + 1;
					}
					((VPS7CompilerException)arg.Error).Column = innerException.Column;
				}
			}
			catch (System.Exception ex)
			{
				// Any exception, including one thrown by the service, becomes arg.Error with the
				// exception as its inner error, and the method then falls through to false.
				arg.Error = new VPS7CompilerException(this, "::BlockMonitoringPrepare", ex.Message, ex);
			}
			return false;
		}

		/// <summary>
		/// Returns true only when the service parses the data without an error number;
		/// arg.StatusLines then holds one entry per line from the first reported line onward, apart
		/// from any final-gap exception.
		/// </summary>
		private bool BlockMonitoringParse(VPCompilerBlockStatusParserArguments arg)
		{
			if (arg == null)
				return false;

			try
			{
				if (arg.MonitoringRawData == null)
				{
					arg.Error = new VPS7CompilerException(this, "::BlockMonitoringParse", EVPS7CompilerExceptionCode.EmptyMonitoringData);
					arg.StatusLines = new List<VPBlockStatusInfo>() { new VPBlockStatusInfo() { Line = 0, IsEmptyLine = 1 } };
					return false;
				}

				var service = arg.BlockStatusService;
				if (service == null)
					return false;

				var response = service.ParseBlockStatus(new VPParseBlockStatusRequest()
				{
					MonitoringData = arg.MonitoringRawData
				});
				// True only for a non-null response without an error number; a null response makes
				// the coalesce give true, which is negated to false, and it then reaches the
				// generic error branch.
				if (!(response?.ErrorNumber.HasValue ?? true))
				{
					arg.StatusLines = response.BlockStatusInfos.Select(x => new VPBlockStatusInfo()
					{
						AR1 = x.AR1,
						AR2 = x.AR2,
						Akku1 = x.Akku1,
						Akku2 = x.Akku2,
						Akku3 = x.Akku3,
						Akku4 = x.Akku4,
						DBRegister1 = x.DBRegister1,
						DBRegister2 = x.DBRegister2,
						HasInParameter = x.HasInParameter,
						HasOutParameter = x.HasOutParameter,
						InParameterValue = x.InParameterValue,
						IsAddressIndirekt = x.IsAddressIndirekt,
						IsBusy = x.IsBusy,
						IsEmptyLine = x.IsEmptyLine,
						IsLineBlockCall = x.IsLineBlockCall,
						Line = x.Line,
						OutParameterValue = x.OutParameterValue,
						ParameterSizeInBits = x.ParameterSizeInBits,
						StatusWord = x.StatusWord,
						IndirectValue = x.IndirectValue,
						TimerCounterInfo = x.TimerCounterInfo,
					}).OrderBy(x => x.Line).ToList();

					for (int index = 0; index < arg.StatusLines.Count; index++)
					{
						if (index + 1 < arg.StatusLines.Count &&
							arg.StatusLines[index].Line + 1 < arg.StatusLines[index + 1].Line)
						{
							if (index + 1 != arg.StatusLines.Count - 1 || arg.StatusLines[index + 1].Line - arg.StatusLines[index].Line <= 1500)
							{
								VPBlockStatusInfo statusInfo = new VPBlockStatusInfo()
								{
									Line = arg.StatusLines[index].Line + 1,
									IsEmptyLine = 1
								};
								arg.StatusLines.Insert(index + 1, statusInfo);
							}
						}
					}
					return true;
				}
				else if (response != null)
				{
					// The service's error number is cast straight to the compiler exception code.
					arg.Error = new VPS7CompilerException(this, "::BlockMonitoringParse", (EVPS7CompilerExceptionCode)response.ErrorNumber.Value);
				}
				else
				{
					arg.Error = new VPS7CompilerException(this, "::BlockMonitoringParse", VPS7SystemCompilerLanguageManager.Instance.GetText(1029, "@Die Initialisierung des Bausteinstatus ist fehlgeschlagen"))
					{
						Identifier = arg.Source,
						Index = 9,
						OutputSourceCaption = base.GetOutputCaption(arg.Source),
					};
				}

			}
			catch (System.Exception ex)
			{
				arg.Error = new VPS7CompilerException(this, "::BlockMonitoringParse", ex.Message, ex);
			}
			return false;
		}

		/// <summary>
		/// Returns true only for a positive address, and an address of zero gives false with no
		/// error set; a missing service also gives false without an error.
		/// </summary>
		private bool GetCodeAddressOfLine(VPCompilerByteAddressOfLineAbsArguments arg)
		{
			try
			{
				var service = arg.BlockStatusService;
				if (service != null)
				{
					var blockType = (byte)0;
					var blockNumber = (ushort)0;
					// Without a source, the block type and number sent to the service stay zero.
					if (arg.Source != null)
					{
						blockType = S7BlockTypes.Cast(arg.Source.Header.BlockType);
						blockNumber = arg.Source.Header.BlockNumber;
					}

					var response = service.GetAddressOfAbsoluteLine(new VPGetAddressOfAbsoluteLineRequest()
					{
						Block = new VPBlockInformation()
						{
							BlockType = (EVPBlockType)blockType,
							BlockNumber = blockNumber
						},
						AbsoluteLine = arg.LineAbsolute,
						IsCallSequence = arg.IsCall
					});

					arg.AddressOffset = response.Address;
					return arg.AddressOffset > 0;
                }
            }
			catch (System.Exception ex)
			{
				arg.Error = new VPS7CompilerException(this, "::GetCodeAddressOfLine", ex.Message, ex)
				{
					Identifier = arg.Source,
					ModelSource = arg.Source,
					Index = 19,
					OutputSourceCaption = base.GetOutputCaption(arg.Source),
				};
				// This handler also passes the error to Flush, which the two monitoring handlers
				// do not do.
				this.Flush(arg.Error);
			}
			return false;
		}

		/// <summary>
		/// Unknown actions return false, and an argument of the wrong type arrives as null through
		/// the as cast, which the two monitoring handlers turn into false.
		/// </summary>
		public override bool Call(IVPCompilerCallArguments arg)
		{
			switch (arg.Action)
			{
				#region Monitoring
				case EVPCompilerAction.MonitoringPrepare:
					return BlockMonitoringPrepare(arg as VPCompilerBlockStatusPrepareArguments);

				case EVPCompilerAction.MonitoringParseData:
					return BlockMonitoringParse(arg as VPCompilerBlockStatusParserArguments);
				#endregion Monitoring

				#region S7-Block SIMATIC-Manager
				case EVPCompilerAction.ByteOffsetOfLineAbsolute:
					return GetCodeAddressOfLine(arg as VPCompilerByteAddressOfLineAbsArguments);
					#endregion S7-Block SIMATIC-Manager
			}
			return false;
		}

		/// <summary>
		/// Only the synchronous Call path is supported; this always throws NotSupportedException.
		/// </summary>
		public override System.Threading.Tasks.Task<bool> CallAsync(IVPCompilerCallArguments arg)
		{
			throw new System.NotSupportedException();
		}
	}
}
