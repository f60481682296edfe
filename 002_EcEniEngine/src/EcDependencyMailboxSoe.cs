/*
 * Builds the SoE init commands for one slave and writes them out as an SoE XML element. Update
 * clears the shared SoEInitCommands list and refills it in a fixed order. First comes one
 * telegram-type command per channel. Next comes one AT or MDT list command for each non-fixed
 * input PDO, then for each non-fixed output PDO. Last comes a write request for each SoE init
 * command taken from the slave's ENI settings. GenerateXml writes nothing while the list is empty,
 * so Update has to run first for any output.
 */
using System.Linq;
using System.Xml;

namespace EcEniEngine
{
	/// <summary>
	/// SoE dependency class.
	/// </summary>
	public class EcDependencyMailboxSoE
	{
		/// <summary>
		/// Information interface.
		/// </summary>
		public EcInfoMailboxSoE Information { get; set; }

		/// <summary>
		/// List of all SoE init commands.
		/// </summary>
		public System.Collections.Generic.List<EcDependencySoEInitCommand>	SoEInitCommands					{ get; set; }

		const ushort                                    cm_idn_DriveControlWord = 134; // Skipped in MDT list
		const ushort                                    cm_idn_DriveStatusWord = 135; // Skipped in AT list

		/// <summary>
		/// Mask of the parameter set identifier within a PDO index.
		/// </summary>
		public const ushort                             ParameterSetMask = 0x7000; // In device description ParameterSet Identifier = 1 (Bit 12)

		const ushort                                    cm_idn_AppLayerConsts = 15;
		const ushort                                    cm_idn_CycleTime = 1;
		const ushort                                    cm_idn_TunigCycleTimeFactor = 2;

		/// <summary>
		/// Constructs an instance of EcDependencyMailboxSoe.
		/// </summary>
		/// <param name="info"></param>
		public EcDependencyMailboxSoE(EcInfoMailboxSoE info)
		{
			Information = info;
			SoEInitCommands = new System.Collections.Generic.List<EcDependencySoEInitCommand>();
		}
        /// <summary>
        /// Update method is started max once in a cycle and only if this dependency is configured in the slave(s).
        /// </summary>
		public void Update()
		{
			EcConfigSlaveSettings configSlaveSettings = Information.Configuration.Settings;

			// Clearing first makes Update rebuild the list instead of appending to it, so repeated
			// calls do not duplicate commands.
			SoEInitCommands.Clear();

			GenerateCommonInitCmds();
			GenerateInitCmdForPdos(SoEInitCommands, configSlaveSettings.InputPdos);
			GenerateInitCmdForPdos(SoEInitCommands, configSlaveSettings.OutputPdos);

			// Mapped from ENI

			if (configSlaveSettings.SoEInitCommands != null)
			{
				foreach (EcInfoSoEInitCommand eniInitCmd in configSlaveSettings.SoEInitCommands)
				{
					var initCmd = new EcDependencySoEInitCommand(eniInitCmd)
					{
						OpCode = EcSoeOpCode.EWriteReq,
						Elements = EcSoeElementFlags.EValue,
					};
					// For the cycle time IDN and its tuning factor, the ENI data is replaced by
					// the device cycle time as two bytes, low byte first, and only the low 16 bits
					// are kept: 1000 µs becomes {0xE8, 0x03}. The wrapper built above holds this
					// same info object, so it sees the new data.
					if (eniInitCmd.Idn == cm_idn_CycleTime || eniInitCmd.Idn == cm_idn_TunigCycleTimeFactor)
					{
						var cycleTime = Information.Configuration.ConfigurationDevice.Settings.CycleTimeUs;
						eniInitCmd.Data = new[] {(byte) cycleTime, (byte) (cycleTime >> 8)};
					}
					SoEInitCommands.Add(initCmd);
				}
			}
		}

		void GenerateCommonInitCmds()
		{
			// Each channel from 0 to ChannelCount-1 gets an IDN 15 write of {0x07, 0x00} in the PS
			// transition, and a ChannelCount of 0 adds none.
			for (uint chn = 0; chn < Information.ChannelCount; ++chn)
			{
				EcDependencySoEInitCommand initCmdTelegram;

				var initCmtTelegram = new EcInfoSoEInitCommand { Chn = chn, Transition = new System.Collections.Generic.List<EcTransitionType> { EcTransitionType.EPs }, Idn = cm_idn_AppLayerConsts, Data = new byte[] { 0x07, 0x00 }, Comment = "Telegram type", Fixed = true };
				initCmdTelegram = new EcDependencySoEInitCommand(initCmtTelegram)
				{
					Fixed = true,
					Timeout = Information.Configuration.Settings.MailboxAccessTimout,
					OpCode = EcSoeOpCode.EWriteReq,
					Elements = EcSoeElementFlags.EValue
				};
				SoEInitCommands.Add(initCmdTelegram);
			}
		}

		void GenerateInitCmdForPdoConfiguration(System.Collections.Generic.List<EcDependencySoEInitCommand> pdoInitCmds, EcInfoPdo pdo)
		{
			// Based on "Telegram for SERCOS III slaves ENG.pdf"

			ushort idn = (ushort)(pdo.Index & ~ParameterSetMask);
			// Bits 12 to 14 of the PDO index select the drive channel and the remaining bits are
			// the IDN: index 0x1018 gives channel 1 and IDN 0x0018.
			var chn = (byte)((pdo.Index & ParameterSetMask) >> 12);

			var skipIdn = pdo.Type == EcPdoType.EInput ? cm_idn_DriveStatusWord : cm_idn_DriveControlWord; // AT or MDT

			// Entries that map the status word (input, AT) or the control word (output, MDT) are
			// not counted, so the length matches the entries written below.
			var entriesNum = (uint)pdo.PdoEntries.Count(entry => entry.Index != skipIdn);

			// With three entries, one of them skipped, entriesNum is 2 and the data is 8 bytes.
			var dataSize = (uint)4 + entriesNum * 2; // 4 bytes header + 2 * N byte data

			var pdoCfgInfoInitCmd =
				new EcInfoSoEInitCommand
				{
					Chn = chn,
					Transition = new System.Collections.Generic.List<EcTransitionType> { EcTransitionType.EPs },
					Idn = idn,
					Data = new byte[dataSize],
					Comment = pdo.Type == EcPdoType.EInput ? "AT list" : "MDT list",
					Fixed = true
				};

            var pdoCfgDepInitCmd = new EcDependencySoEInitCommand(pdoCfgInfoInitCmd)
            {
                Fixed = true,
                Timeout = Information.Configuration.Settings.MailboxAccessTimout,
                OpCode = EcSoeOpCode.EWriteReq,
                Elements = EcSoeElementFlags.EValue
            };
            // The command is added before its data is filled in; this works because the wrapper
            // keeps the same info object and its Data array.
            pdoInitCmds.Add(pdoCfgDepInitCmd);

			// Both 16-bit header words hold the list length in bytes, low byte first: two entries
			// give {0x04, 0x00, 0x04, 0x00}.
			var size = (ushort)(entriesNum * 2);

			pdoCfgInfoInitCmd.Data[0] = (byte)(size); // MaximumNumberOfElementsInOnePHCSvc_Mest
			pdoCfgInfoInitCmd.Data[1] = (byte)(size >> 8);
			pdoCfgInfoInitCmd.Data[2] = pdoCfgInfoInitCmd.Data[0]; // NumberOfElementsInOnePHCSvc_Mest
			pdoCfgInfoInitCmd.Data[3] = pdoCfgInfoInitCmd.Data[1];

			uint i = 0;
			foreach (var entry in pdo.PdoEntries)
			{
				// i advances only for kept entries, so each kept index lands low byte first at
				// offset 4 + 2*i, with no gaps.
				if (entry.Index == skipIdn) continue;
				pdoCfgInfoInitCmd.Data[(i * 2) + 4] =
					(byte)(entry.Index);
				pdoCfgInfoInitCmd.Data[(i * 2) + 5] =
					(byte)(entry.Index >> 8);
				++i;
			}
		}

		void GenerateInitCmdForPdos(System.Collections.Generic.List<EcDependencySoEInitCommand> pdoInitCmds, System.Collections.Generic.IEnumerable<EcInfoPdo> pdoList)
		{
			foreach (var pdo in pdoList)
			{
				// Fixed PDOs get no list command.
				if (!pdo.Fixed)
				{
					// Generate InitCmd
					GenerateInitCmdForPdoConfiguration(pdoInitCmds, pdo);
				}
			}
		}

		/// <summary>
		/// Generates XML.
		/// </summary>
		public void GenerateXml(XmlWriter writer)
		{
			// No dependecy device but well known device
			if (SoEInitCommands == null || SoEInitCommands.Count == 0) return;

			// Each command's InitCmd element is nested inside SoE and InitCmds, in list order.
			writer.WriteStartElement("SoE");
			if (SoEInitCommands != null)
			{
				if (SoEInitCommands.Count != 0)
				{
					writer.WriteStartElement("InitCmds");
				}
				foreach (EcDependencySoEInitCommand initCmd in SoEInitCommands)
				{
					initCmd.GenerateXml(writer);
				}
				if (SoEInitCommands.Count != 0)
				{
					writer.WriteEndElement();
				}
			}
			writer.WriteEndElement();
		}
	}
}
