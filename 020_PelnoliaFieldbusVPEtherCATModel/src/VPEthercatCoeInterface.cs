/*
 * Runs CoE SDO command sequences, written as XML, against one EtherCAT slave through the master
 * unit of the given device. ExecuteSequence reads each child element of the root and parses its
 * index, subindex and complete-access flag. It then dispatches downloads to CoeDownload and
 * uploads to CoeUpload, and collects upload results by name in the caller's dictionary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;
using EcCore;
using Pelnolia.VPSystem.VPException;


namespace Pelnolia.Fieldbus.VPEtherCAT.Model
{
	internal class VPEthercatCoeInterface
	{
		#region Members

		private readonly EcDevice _targetInterface;

		#endregion Members


		#region Constructor

		public VPEthercatCoeInterface(EcDevice targetInterface)
		{
			_targetInterface = targetInterface;
		}

		#endregion Constructor


		#region Methods

		/// <summary>
		/// Returns false only when a download fails three times. The index, subIndex and
		/// completeAccess attributes of every command are parsed before dispatch, so elements with
		/// other names still need them, and such elements are otherwise ignored.
		/// </summary>
		public bool ExecuteSequence(EcSlave slave, string checkTypeSequence, Dictionary<string, byte[]> sequenceResult)
		{
			XmlDocument sequenceXml = new XmlDocument();
			sequenceXml.LoadXml(checkTypeSequence);
			if (sequenceXml.DocumentElement == null)
			{
				throw new VPSystemException(this, MethodBase.GetCurrentMethod().Name, "invalid sequence");
			}
			foreach (XmlElement command in sequenceXml.DocumentElement.ChildNodes)
			{
				string commandType = command.Name.ToLower();
				string index = command.GetAttribute("index");
				// The index is always parsed as hex, with or without 0x, so "1000" means 0x1000.
				ushort indexValue = UInt16.Parse(index.StartsWith("0x") ? index.Substring(2) : index, NumberStyles.AllowHexSpecifier);
				string subIndex = command.GetAttribute("subIndex");
				// The subindex is parsed as hex when it has the 0x prefix and as decimal otherwise.
				byte subIndexValue = subIndex.StartsWith("0x") ? Byte.Parse(subIndex.Substring(2), NumberStyles.AllowHexSpecifier) : Byte.Parse(subIndex);

				bool completeAccess = bool.Parse(command.GetAttribute("completeAccess"));

				switch (commandType)
				{
					case "sdocoedownloadcommand":
						{
							// Only the first parameterValue element is used. Each of its
							// comma-separated values is read as hex, e.g. "0x01,FF" gives the
							// bytes 0x01 and 0xFF.
							string[] values = command.GetElementsByTagName("parameterValue")[0].InnerText.Split(',');
							byte[] byteValues = new byte[values.Length];
							for (int i = 0; i < byteValues.Length; i++)
							{
								byteValues[i] = Byte.Parse(values[i].StartsWith("0x") ? values[i].Substring(2) : values[i], NumberStyles.AllowHexSpecifier);
							}
							// Tries the download up to three times and stops at the first success;
							// a failure after all three attempts ends the sequence with false.
							for (int i = 3; i > 0; i--)
							{
								if (CoeDownload(slave, indexValue, subIndexValue, completeAccess, byteValues))
								{
									break;
								}
								if (i == 1)
								{
									return false;
								}
							}
						}
						break;
					case "sdocoeuploadcommand":
						{
							bool swapResult = false;
							string swap = command.GetAttribute("swapResult");
							if (!string.IsNullOrEmpty(swap))
							{
								swapResult = bool.Parse(swap);
							}
							string resultVariablesName = command.GetAttribute("resultVariablesName");
							uint minSizeToRead = UInt32.Parse(command.GetAttribute("minSizeToRead"));
							byte[] result = null;
							// Makes up to three attempts and stops at the first non-null result.
							for (int i = 3; i > 0; i--)
							{
								result = CoeUpload(slave, indexValue, subIndexValue, minSizeToRead, completeAccess);
								if (result != null)
									break;
							}
							// Reverses the byte order, e.g. 12 34 56 becomes 56 34 12.
							if (swapResult)
							{
								byte[] temp = new byte[result.Length];
								for (int i = 0, j = result.Length - 1; i < result.Length; i++, j--)
								{
									temp[i] = result[j];
								}
								result = temp;
							}
							// Dictionary.Add throws if two uploads use the same result name.
							sequenceResult.Add(resultVariablesName, result);
						}
						break;
				}
			}
			return true;
		}

		public bool CoeDownload(EcSlave slave, ushort index, byte subIndex, bool completeAccess, byte[] buf)
		{
			// With complete access the subindex must be 0, otherwise an exception is thrown. The
			// data is sent to the slave's address.
			if (completeAccess && subIndex != 0)
			{
				throw new VPSystemException(this, MethodBase.GetCurrentMethod().Name, "sub index must be 0 if complete access flag is set");
			}
			return _targetInterface.MasterUnit.SdoDownload(slave.Address, index, subIndex, completeAccess, buf);
		}

		/// <summary>
		/// ExecuteSequence treats a null return from this method as a failed attempt and tries
		/// again.
		/// </summary>
		public byte[] CoeUpload(EcSlave slave, ushort index, byte subIndex, uint minDataSizeToRead, bool completeAccess)
		{
			if (completeAccess && subIndex != 0)
			{
				throw new VPSystemException(this, MethodBase.GetCurrentMethod().Name, "sub index must be 0 if complete access flag is set");
			}
			// The completeAccess argument is checked above and passed on to the upload call.
			return _targetInterface.MasterUnit.SdoUploadByAddress(slave.Address, index, subIndex, minDataSizeToRead, completeAccess);
		}
		#endregion Methods
	}
}
