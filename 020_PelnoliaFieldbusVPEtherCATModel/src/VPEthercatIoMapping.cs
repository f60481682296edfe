/*
 * Builds a byte-by-byte map of the input and output process images from the slaves of an address
 * manager. Calculate orders the slaves that have data by start address and fills any gap before
 * each slave with unused bytes. It then adds one entry per byte of the slave's PDO entries, tagged
 * with a placeholder for a byte, word or double-word part. The byte sizes of both images are taken
 * from the entry counts. Each entry's Index equals its position in the list, because every added
 * entry takes the next value of a counter that starts at 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EcCore;
using EcEniEngine;
using Pelnolia.Fieldbus.VPEtherCAT.Model.AddressManager;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model
{
	public class VPEthercatIoMapping
	{
		#region Properties

		/// <summary>
		/// Supplies the slaves and the maximum image sizes. Without it, Calculate produces empty
		/// mappings.
		/// </summary>
		public IVPEtherCatAddressManager OwnerAdressManager { get; set; }
		public List<VPEthercatIoMappingEntry> InputMapping { get; set; }
		public List<VPEthercatIoMappingEntry> OutputMapping { get; set; }
		/// <summary>
		/// Set by Calculate to the number of mapping entries, which is one per byte.
		/// </summary>
		public uint ByteSizeProcessImageInput { get; set;  }
		public uint ByteSizeProcessImageOutput { get; set;  }

		#endregion Properties


		/// <summary>
		/// Recomputes everything from scratch on each call and replaces both lists.
		/// </summary>
		public void Calculate()
		{
            ByteSizeProcessImageInput = 0u;
            ByteSizeProcessImageOutput = 0u;

		    if (OwnerAdressManager == null)
		    {
                InputMapping = new List<VPEthercatIoMappingEntry>();
                OutputMapping = new List<VPEthercatIoMappingEntry>();
                return;
            }

            // The lists are sized up front to the bus system's maximum byte counts. This sets
            // capacity only, not contents.
            InputMapping = new List<VPEthercatIoMappingEntry>((int)OwnerAdressManager.S7InputMaxByteSizeBussystem);
		    OutputMapping = new List<VPEthercatIoMappingEntry>((int)OwnerAdressManager.S7OutputMaxByteSizeBussystem);

            IEnumerable<VPEcSlaveVm> slavesWithInputData = GetSlavesWithInputData();
            IEnumerable<VPEcSlaveVm> slavesWithOutputData = GetSlavesWithOutputData();

            // Input and output are mapped independently, each with its own position counter.
            CalculateInputMapping(slavesWithInputData);
		    CalculateOutputMapping(slavesWithOutputData);

            ByteSizeProcessImageInput = (uint)InputMapping.Count;
            ByteSizeProcessImageOutput = (uint)OutputMapping.Count;
        }

	    /// <summary>
	    /// For each slave in start-address order, pads with UNUSED bytes up to its start address
	    /// and then maps its entries. A slave whose start lies below the current position gets no
	    /// padding and is appended at that position.
	    /// </summary>
	    private void CalculateInputMapping(IEnumerable<VPEcSlaveVm> slaves)
	    {
	        int curPosition = 0;

	        foreach (VPEcSlaveVm slaveVm in slaves)
	        {
                // Byte offset of the slave's first PDO, taken from the smallest bit offset over
                // its input PDOs, e.g. 64 bits give byte 8. Every input PDO needs a Dependency,
                // and there must be at least one, or Min throws.
                uint offsetSlavePdo = slaveVm.InputPdos.Min(p => p.Dependency.Offset) / 8;
	            if (slaveVm.StartAdressInput > curPosition)
	            {
	                while (slaveVm.StartAdressInput != curPosition)
	                {
	                    // Padding entries carry the value 0 and no slave.
	                    InputMapping.Add(new VPEthercatIoMappingEntry
	                    {
	                        Index = curPosition++,
                            Value = 0,
							DataType = "BYTE",
	                        SlaveName = "UNUSED",
                            Slave = null
                        });
	                }
	            }

                // Only slaves with an input image above 0 reach this point. A slave whose image is
                // not above one byte gets a single byte entry without its PDOs being examined.
                if (slaveVm.InputImageSize > 1)
                {
                    foreach (EcInfoPdo currenInfo in slaveVm.InputPdos)
                    {
					// PDOs without a sync manager add nothing.
					if (currenInfo.Sm != null)
                        {
						foreach (EcInfoPdoEntry currentEntry in currenInfo.PdoEntries)
                        {
							// Integer division, so sub-byte entries give 0 and, e.g., 12 bits give
							// 1.
							uint byteLen = (currentEntry.BitLen / 8);
							if (byteLen == 1)
							{
								InputMapping.Add(new VPEthercatIoMappingEntry
								{
									Index = curPosition++,
									Value = (int)HardwareValuePlaceholderEnum.ByteUnusedAvailable,
									DataType = "BYTE",
									SlaveName = slaveVm.Name,
									Slave = slaveVm
								});
								offsetSlavePdo++;
								continue;
							}

							// A 4-byte entry becomes four DWORD entries in the placeholder order
							// low, low-high, high-low, high-high.
							if (byteLen == 4)
							{
								InputMapping.Add(new VPEthercatIoMappingEntry
								{
									Index = curPosition++,
									Value = (int)HardwareValuePlaceholderEnum.DWordLow,
									DataType = "DWORD",
									SlaveName = slaveVm.Name,
									Slave = slaveVm
								});
								InputMapping.Add(new VPEthercatIoMappingEntry
								{
									Index = curPosition++,
									Value = (int)HardwareValuePlaceholderEnum.DWordLowHigh,
									DataType = "DWORD",
									SlaveName = slaveVm.Name,
									Slave = slaveVm
								});
                                            InputMapping.Add(new VPEthercatIoMappingEntry
                                            {
                                                Index = curPosition++,
                                                Value = (int)HardwareValuePlaceholderEnum.DWordHighLow,
                                                DataType = "DWORD",
                                                SlaveName = slaveVm.Name,
                                                Slave = slaveVm
                                            });
								InputMapping.Add(new VPEthercatIoMappingEntry
								{
									Index = curPosition++,
									Value = (int)HardwareValuePlaceholderEnum.DWordHighHigh,
									DataType = "DWORD",
									SlaveName = slaveVm.Name,
									Slave = slaveVm
								});
								offsetSlavePdo += 4;
								continue;
							}

							// check for n x WORDs
							if (byteLen == 2)
							{
								// A 2-byte entry becomes a low WORD entry followed by a high WORD
								// entry.
								InputMapping.Add(new VPEthercatIoMappingEntry
								{
									Index = curPosition++,
									Value = (int)HardwareValuePlaceholderEnum.WordLow,
									DataType = "WORD",
									SlaveName = slaveVm.Name,
									Slave = slaveVm
								});
								InputMapping.Add(new VPEthercatIoMappingEntry
								{
									Index = curPosition++,
									Value = (int)HardwareValuePlaceholderEnum.WordHigh,
									DataType = "WORD",
									SlaveName = slaveVm.Name,
									Slave = slaveVm
								});
								offsetSlavePdo += 2;
								continue;
							}

							// Entries of 8, 16 and 32 bytes are split into that many plain byte
							// entries.
							if (byteLen == 8)
							{
								for (int i = 0; i < byteLen; i++)
								{
									InputMapping.Add(new VPEthercatIoMappingEntry
									{
										Index = curPosition++,
										Value = (int)HardwareValuePlaceholderEnum.ByteUnusedAvailable,
										DataType = "BYTE",
										SlaveName = slaveVm.Name,
										Slave = slaveVm
									});
								}
								offsetSlavePdo += byteLen;
								continue;
							}

							if (byteLen == 16)
							{
								for (int i = 0; i < byteLen; i++)
								{
									InputMapping.Add(new VPEthercatIoMappingEntry
									{
										Index = curPosition++,
										Value = (int)HardwareValuePlaceholderEnum.ByteUnusedAvailable,
										DataType = "BYTE",
										SlaveName = slaveVm.Name,
										Slave = slaveVm
									});
									offsetSlavePdo++;
								}
								continue;
							}

							if (byteLen == 32)
							{
								for (int i = 0; i < byteLen; i++)
								{
									InputMapping.Add(new VPEthercatIoMappingEntry
									{
										Index = curPosition++,
										Value = (int)HardwareValuePlaceholderEnum.ByteUnusedAvailable,
										DataType = "BYTE",
										SlaveName = slaveVm.Name,
										Slave = slaveVm
									});
									offsetSlavePdo++;
								}
								continue;
							}

							// If TwinCat gives Pdo values where are offsets between PdoEntries we need to got null data bytes between
							if (currentEntry.Dependency != null && currentEntry.Dependency.BitOffs / 8 == offsetSlavePdo)
							{
								// Reached for sub-byte entries and for any other length. A byte is
								// added only when the entry's byte offset equals the running
								// offset, which then advances. For example, eight 1-bit entries at
								// bit offsets 0 to 7 with a running offset of 0 add one byte,
								// because the later entries sit at byte 0 while the offset is
								// already 1.
								InputMapping.Add(new VPEthercatIoMappingEntry
								{
									Index = curPosition++,
									Value = (int)HardwareValuePlaceholderEnum.ByteUnusedAvailable,
									DataType = "BYTE",
									SlaveName = slaveVm.Name,
									Slave = slaveVm
								});
								offsetSlavePdo++;
							}
							}
                        }
				    }
                }
                else
                {
                    // Slaves with a one-byte input image map to a single byte entry.
                    InputMapping.Add(new VPEthercatIoMappingEntry
                    {
                        Index = curPosition++,
                        Value = (int)HardwareValuePlaceholderEnum.ByteUnusedAvailable,
                        DataType = "BYTE",
                        SlaveName = slaveVm.Name,
                        Slave = slaveVm
                    });
                }
}
		}

	    /// <summary>
	    /// Follows the same procedure as the input mapping, using the output PDOs, output start
	    /// addresses and output image sizes, with positions counted from 0 on their own.
	    /// </summary>
	    private void CalculateOutputMapping(IEnumerable<VPEcSlaveVm> slaves)
	    {
	        int curPosition = 0;

	        foreach (VPEcSlaveVm slaveVm in slaves)
	        {
                // As on the input side, each output PDO needs a Dependency and there must be at
                // least one, or Min throws.
                uint offsetSlavePdo = slaveVm.OutputPdos.Min(p => p.Dependency.Offset) / 8;
	            if (slaveVm.StartAdressOutput > curPosition)
	            {
	                while (slaveVm.StartAdressOutput != curPosition)
	                {
	                    OutputMapping.Add(new VPEthercatIoMappingEntry
	                    {
	                        Index = curPosition++,
	                        Value = 0,
							DataType = "BYTE",
	                        SlaveName = "UNUSED",
                            Slave = null
                        });
	                }
	            }

                if (slaveVm.OutputImageSize > 1)
				{
                    foreach (EcInfoPdo currenInfo in slaveVm.OutputPdos)
                    {
					if (currenInfo.Sm != null)
						{
							foreach (EcInfoPdoEntry currentEntry in currenInfo.PdoEntries)
							{
								// Bit lengths under 8 give 0 here and fall through to the offset
								// check at the end of the loop body.
								uint byteLen = (currentEntry.BitLen / 8);
								if (byteLen == 1)
								{
									OutputMapping.Add(new VPEthercatIoMappingEntry
									{
										Index = curPosition++,
										Value = (int)HardwareValuePlaceholderEnum.ByteUnusedAvailable,
										DataType = "BYTE",
										SlaveName = slaveVm.Name,
										Slave = slaveVm
									});
									offsetSlavePdo++;
									continue;
								}

								if (byteLen == 4)
								{
									OutputMapping.Add(new VPEthercatIoMappingEntry
									{
										Index = curPosition++,
										Value = (int)HardwareValuePlaceholderEnum.DWordLow,
										DataType = "DWORD",
										SlaveName = slaveVm.Name,
										Slave = slaveVm
									});
									OutputMapping.Add(new VPEthercatIoMappingEntry
									{
										Index = curPosition++,
										Value = (int)HardwareValuePlaceholderEnum.DWordLowHigh,
										DataType = "DWORD",
										SlaveName = slaveVm.Name,
										Slave = slaveVm
									});
                                                OutputMapping.Add(new VPEthercatIoMappingEntry
                                                {
                                                    Index = curPosition++,
                                                    Value = (int)HardwareValuePlaceholderEnum.DWordHighLow,
                                                    DataType = "DWORD",
                                                    SlaveName = slaveVm.Name,
                                                    Slave = slaveVm
                                                });
									OutputMapping.Add(new VPEthercatIoMappingEntry
									{
										Index = curPosition++,
										Value = (int)HardwareValuePlaceholderEnum.DWordHighHigh,
										DataType = "DWORD",
										SlaveName = slaveVm.Name,
										Slave = slaveVm
									});
									offsetSlavePdo += 4;
									continue;
								}

								// check for n x WORDs
								if (byteLen == 2)
								{
									OutputMapping.Add(new VPEthercatIoMappingEntry
									{
										Index = curPosition++,
										Value = (int)HardwareValuePlaceholderEnum.WordLow,
										DataType = "WORD",
										SlaveName = slaveVm.Name,
										Slave = slaveVm
									});
									OutputMapping.Add(new VPEthercatIoMappingEntry
									{
										Index = curPosition++,
										Value = (int)HardwareValuePlaceholderEnum.WordHigh,
										DataType = "WORD",
										SlaveName = slaveVm.Name,
										Slave = slaveVm
									});
									offsetSlavePdo += 2;
									continue;
								}

								if (byteLen == 8)
								{
									for (int i = 0; i < byteLen; i++)
									{
										OutputMapping.Add(new VPEthercatIoMappingEntry
										{
											Index = curPosition++,
											Value = (int)HardwareValuePlaceholderEnum.ByteUnusedAvailable,
											DataType = "BYTE",
											SlaveName = slaveVm.Name,
											Slave = slaveVm
										});
									}
									offsetSlavePdo += byteLen;
									continue;
								}

								if (byteLen == 16)
								{
									for (int i = 0; i < byteLen; i++)
									{
										OutputMapping.Add(new VPEthercatIoMappingEntry
										{
											Index = curPosition++,
											Value = (int)HardwareValuePlaceholderEnum.ByteUnusedAvailable,
											DataType = "BYTE",
											SlaveName = slaveVm.Name,
											Slave = slaveVm
										});
										offsetSlavePdo++;
									}
									continue;
								}

								if (byteLen == 32)
								{
									for (int i = 0; i < byteLen; i++)
									{
										OutputMapping.Add(new VPEthercatIoMappingEntry
										{
											Index = curPosition++,
											Value = (int)HardwareValuePlaceholderEnum.ByteUnusedAvailable,
											DataType = "BYTE",
											SlaveName = slaveVm.Name,
											Slave = slaveVm
										});
										offsetSlavePdo++;
									}
									continue;
								}

								// If TwinCat gives Pdo values where are offsets between PdoEntries we need to got null data bytes between
								if (currentEntry.Dependency != null && currentEntry.Dependency.BitOffs / 8 == offsetSlavePdo)
								{
									OutputMapping.Add(new VPEthercatIoMappingEntry
									{
										Index = curPosition++,
										Value = (int)HardwareValuePlaceholderEnum.ByteUnusedAvailable,
										DataType = "BYTE",
										SlaveName = slaveVm.Name,
										Slave = slaveVm
									});
									offsetSlavePdo++;
								}
							}
						}
                    }
				}
				else
				{
                    // Slaves with a one-byte output image map to a single byte entry.
                    OutputMapping.Add(new VPEthercatIoMappingEntry
                    {
                        Index = curPosition++,
						Value = (int)HardwareValuePlaceholderEnum.ByteUnusedAvailable,
						DataType = "BYTE",
                        SlaveName = slaveVm.Name,
                        Slave = slaveVm
                    });
                }
	        }
	    }


        /// <summary>
        /// Skips slaves without input data and orders the rest by input start address. The padding
        /// loop relies on this order so that the position only moves forward.
        /// </summary>
        private IEnumerable<VPEcSlaveVm> GetSlavesWithInputData()
	    {
	        return OwnerAdressManager.Slaves.Where(s => s.InputImageSize > 0).OrderBy(s => s.StartAdressInput);
	    }

        /// <summary>
        /// Makes the same selection for outputs, ordered by output start address.
        /// </summary>
        private IEnumerable<VPEcSlaveVm> GetSlavesWithOutputData()
        {
            return OwnerAdressManager.Slaves.Where(s => s.OutputImageSize > 0).OrderBy(s => s.StartAdressOutput);
        }

	}
}
