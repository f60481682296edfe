using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Pelnolia.Fieldbus.VPGsdParser.Model.Entries;
using Pelnolia.S7System.S7Configuration.ExternalDefinitions;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPTypes.Extension;


namespace Pelnolia.Fieldbus.VPGsdParser.Model.GsdFile
{
    /// <summary>
    /// Implementierung der IVPExternalDevice
    /// </summary>
    public class VPGsdStation : IVPExternalDevice
    {
        public int Number { get; set; }

        public EVPGsdStationType StationType { get; set; }

        public string GsdType { get; set; }                     /// GSD_Typname

        public string OrderNumber { get; set; }                 /// GSD_Bestellnummer

        public IVPExternalDeviceDefinitionFile ExternalDeviceDefinitionFile { get { return GsdFile; } }

        public VPGsdFile GsdFile { get; set; }                           /// Quelldatei
        public string ImageSource { get; set; }                 /// Quelle für Icon

        public string VendorName { get; set; }                  /// Hersteller

        public ushort GsdFamily { get; set; }                           /// Rueckmeldung

        public byte GsdRevision { get; set; }

        public string Description { get; set; }                 /// Bedeutung

        public byte Moduletype { get; set; }

        public byte Slave_Family { get; set; }
        public string Slave_Family_Name { get; set; }


        public ushort ProfibusAdresse { get; set; }

        /// <summary>
        /// Rueckmeldung, ob Station modular ist
        /// </summary>
        public bool IstModular { get; set; }

        public bool StationHatFixedModules { get; set; }        /// hat die Station fest eingebettete Basismodule?

        public byte AnzSteckPlaetze { get; set; }

        public byte LokalSteckbar { get; set; }

        public ushort AnzahlKennungsBytes { get; set; }         /// Anzahl

        public byte KennungsBytes { get; set; }                     /// Anzahl

        public ushort ModulIndex { get; set; }

        public ushort AnzBytesParamDataConst { get; set; }       /// Anzahl

        public ushort AnzMaxBytesParamDataConst { get; set; }   /// Anzahl

        public Byte[] ParamDataConst { get; set; }

        public ushort EAnfangsAdresse { get; set; }

        public ushort EAnzBytes { get; set; }                   /// Anzahl

        public ushort AAnfangsAdresse { get; set; }

        public ushort AAnzBytes { get; set; }                   /// Anzahl

        public ushort StationIndex { get; set; }

        public byte IstFixedModul { get; set; }                  /// Rueckmeldung

        public ushort AnzahlModuleInGSD { get; set; }                  /// Rueckmeldung

        public ushort SiemensModulNr { get; set; }              /// das ist für Siemens, GSDs von Siemens sind DP-Standard, die Modulnummer steht aber in einer 
        /// Zeile welche bei normalen GSDs als Kommentar markiert ist

        public byte SiemensModulNrIstAngegeben { get; set; }    /// das ist für Siemens, GSDs von Siemens sind DP-Standard, die Modulnummer steht aber in einer 

        public ushort DiagnoseAdresseDPV1 { get; set; }

        public bool KannDPV1 { get; set; }

        public byte IstPseudoModul { get; set; }

        public ushort PNOIdentNr { get; set; }

        public ushort Min_Slave_Intervall { get; set; }

        public byte FailSafe { get; set; }                      /// nur Master beachtet dieses Bit

        public ushort MaxDiagDataLen { get; set; }              /// Rueckmeldung

        public byte FreezeModeSupp { get; set; }                /// Rueckmeldung

        public byte SyncModeSupp { get; set; }                  /// Rueckmeldung

        public ushort Max_Input_Len { get; set; }               /// ist das Maximum der Eingangsbytes aller ckfähigen Module + Grundmodul

        public ushort Max_Output_Len { get; set; }              /// ist das Maximum der Ausgangsbytes aller ckfähigen Module + Grundmodul

        public ushort Max_Data_Len { get; set; }                /// für dynamische Module aller ckfähiger Module + Grundmodul

        #region Folgemodul members

        public bool IstWurzelModul { get; set; }                /// Rueckmeldung

        public byte AnzahlFolgeModule { get; set; }             /// Anzahl

        public bool IstFolgeModul { get; set; }                 /// Rueckmeldung

        #endregion Folgemodul members

        #region Supported baud rates

        /// DPV1 specific section

        public byte DPV1_UpdateAlarm { get; set; }      /// Rueckmeldung

        public byte DPV1_StatusAlarm { get; set; }          /// Rueckmeldung

        public byte DPV1_DiagnosticAlarm { get; set; }      /// Rueckmeldung

        public byte DPV1_ProcessAlarm { get; set; }         /// Rueckmeldung

        public byte DPV1_ManufacturerSpecificAlarm { get; set; }    /// Rueckmeldung

        public byte DPV1_PlugPullAlarm { get; set; }        /// Rueckmeldung

        public byte DPV1_CheckConfiguration { get; set; }   /// Rueckmeldung

        public byte DPV1_WatchdogBasisIst1ms { get; set; }  /// Rueckmeldung

        public byte DPV1_Publisher_Supp { get; set; }       /// Rueckmeldung

        public byte DPV1_AlarmModeSelect { get; set; }      /// muss immer 6 (g.gleichberechtigt) oder 0 (nur UP) sein

        public byte DPV1_DiagUpdateDelay { get; set; }

        public ushort DPV1_C1ResponseTimeout { get; set; }  /// Rueckmeldung

        public ushort DPV1_C2ResponseTimeout { get; set; }  /// Rueckmeldung

        public byte DPV1_C1ReadWriteSupp { get; set; }      /// Rueckmeldung

        public byte DPV1_C2ReadWriteSupp { get; set; }      /// Rueckmeldung


        public ushort SuppBaudrateWord { get; set; }
        #endregion Supported baud rates

        public ushort AnzahlExtUserPrmDataRefAngaben { get; set; }  /// Rueckmeldung

        /// <summary>
        /// Rueckmeldung der Parameterbeschreibung für das Station (Slave)
        /// </summary>
        public Collection<IVPExternalParameterReferenceEntry> ExtUserPrmDataRefAngaben { get; set; }

        /// Collection von Modulen im Wiederlese-Puffer
        public Collection<VPGsdModule> Modules { get; set; }

        public byte[] HexParamer { get; set; }

        /// <summary>
        /// Hexdaten-Anzeige-Zeichenkette aufbereiten und zurückgeben.
        /// </summary>
        public string HexParameterString
        {
            get
            {
                var builder = new StringBuilder();
                var hexParam = HexParamer;

                if (hexParam != null)
                {
                    var first = true;
                    foreach (var b in hexParam)
                    {
                        if (first)
                        {
                            builder.AppendFormat("{0:X2} ", b);
                        }
                        else
                        {
                            builder.AppendFormat(", {0:X2} ", b);
                        }
                        first = false;
                    }
                }

                return builder.ToString();
            }
        }

        public Collection<Collection<IVPExternalParameterDefinition>> ParameterGroups { get; set; }

        /// <summary>
        /// Eintrag fuer den Offset beim Aufruf eines Moduls unter der Station
        /// </summary>
        public int ModulOffset { get; set; }

        /// <summary>
        /// Übertragungszeitrate
        /// </summary>
        public VPGsdTsdrValues MaxTsdr { get; set; }


        /// <summary>
        /// Methode, welche die wesentlichen Informationen aus einer GSD herausfiltert.
        /// Das ist im wesentlichen alles, was für die Anzeige im Katalog benötigt wird<br/>
        /// Die Methode sollte nur für einen performanten Einstieg von Catalog verwendet werden
        /// </summary>
        internal bool ReadMajorInformations()
        {
            if (GsdFile == null)
            {
                return false;
            }

            if (GsdFile.CountOfLines == 0)
            {
                return false;
            }

            // Only the catalog fields are read here, so this is cheaper than ReadStationValues;
            // DPV1, timing, parameter and module data stay unset.
            Moduletype = (byte)GsdFile.GetIntValue("station_type");
            GsdFamily = (ushort)VPGsdConstants.GSD_DEZENTRAL_FAMILY;
            VendorName = GsdFile.GetStringValue("vendor_name");
            GsdType = GsdFile.GetStringValue("model_name");
            OrderNumber = GsdFile.GetStringValue("ordernumber");
            Description = GsdFile.GetStringValue("info_text");
            // Maps the file's slave family code onto the enum: 1 becomes DRIVES, 3 IO and 10 SPS.
            // Every other code, including a missing key, falls back to GENERAL.
            switch (GsdFile.GetByteValue("slave_family"))
            {
                case 1:
                    StationType = EVPGsdStationType.DRIVES;
                    break;
                case 3:
                    StationType = EVPGsdStationType.IO;
                    break;
                case 10:
                    StationType = EVPGsdStationType.SPS;
                    break;
                default:
                    StationType = EVPGsdStationType.GENERAL;
                    break;
            }
            return true;
        }


        /// <summary>
        /// Die GSD der Station auslesen.<br/>
        /// Wir müssen allerdings nicht alle Bereiche der GSD auslesen<br/>
        /// z.B. Threading-Bereiche, keine Anzeige im Catalog.
        /// </summary>
        /// <returns>Gibt true zurück, wenn die GSD aus den Lines gelesen werden konnte.</returns>
        public bool ReadStationValues()
        {
            if (GsdFile == null)
            {
                return false;
            }

            if (GsdFile.CountOfLines == 0)
            {
                return false;
            }

            bool istDezentraleStation = false;

            Moduletype = (byte)GsdFile.GetIntValue("station_type");

            // Station type 1 counts as decentral here. For such stations the modular and slot keys
            // are skipped, and ReadModules leaves Modules unset.
            if (Moduletype == 1)
            {
                istDezentraleStation = true;
            }
            else
            {
                istDezentraleStation = false;
            }

            GsdFamily = (ushort)VPGsdConstants.GSD_DEZENTRAL_FAMILY;
            VendorName = GsdFile.GetStringValue("vendor_name");
            GsdType = GsdFile.GetStringValue("model_name");
            OrderNumber = GsdFile.GetStringValue("ordernumber");
            Description = GsdFile.GetStringValue("info_text");
            switch (GsdFile.GetByteValue("slave_family"))
            {
                case 1:
                    StationType = EVPGsdStationType.DRIVES;
                    break;
                case 3:
                    StationType = EVPGsdStationType.IO;
                    break;
                case 10:
                    StationType = EVPGsdStationType.SPS;
                    break;
                default:
                    StationType = EVPGsdStationType.GENERAL;
                    break;
            }

            var str = GsdFile.GetStringValue("slave_family");
            // The name is the raw slave_family text with its first two characters removed. When
            // that text has two characters or fewer, the model name is used instead.
            if (!string.IsNullOrEmpty(str) && str.Length > 2)
            {
                Slave_Family_Name = str.Remove(0, 2);
            }
            else
            {
                Slave_Family_Name = this.GsdType;
            }
            StationHatFixedModules = GsdFile.GetBoolValue("fixpresetmodules");
            KannDPV1 = GsdFile.GetBoolValue("dpv1_slave");

            // The DPV1 keys and gsd_revision are read only for DPV1 slaves. Otherwise they keep
            // their defaults, GsdRevision stays 0, and the bit patch further down is skipped.
            if (KannDPV1)
            {
                this.GsdRevision = GsdFile.GetByteValue("gsd_revision");
                DPV1_UpdateAlarm = GsdFile.GetByteValue("update_alarm_supp");
                DPV1_StatusAlarm = GsdFile.GetByteValue("status_alarm_supp");
                DPV1_CheckConfiguration = GsdFile.GetByteValue("check_cfg_mode");
                DPV1_WatchdogBasisIst1ms = GsdFile.GetByteValue("wd_base_1ms_supp");
                DPV1_PlugPullAlarm = GsdFile.GetByteValue("pull_plug_alarm_supp");
                DPV1_ProcessAlarm = GsdFile.GetByteValue("process_alarm_supp");
                DPV1_DiagnosticAlarm = GsdFile.GetByteValue("diagnostic_alarm_supp");
                DPV1_ManufacturerSpecificAlarm = GsdFile.GetByteValue("manufacturer_specific_alarm_supp");
                DPV1_Publisher_Supp = GsdFile.GetByteValue("publisher_supp");
                DPV1_C1ResponseTimeout = GsdFile.GetWordValue("c1_response_timeout");
                DPV1_C2ResponseTimeout = GsdFile.GetWordValue("c2_response_timeout");
                DPV1_DiagUpdateDelay = GsdFile.GetByteValue("diag_update_delay");
                DPV1_C1ReadWriteSupp = GsdFile.GetByteValue("c1_read_write_supp");
                DPV1_C2ReadWriteSupp = GsdFile.GetByteValue("c2_read_write_supp");
                DPV1_AlarmModeSelect = GsdFile.GetByteValue("alarm_type_mode_supp");
            }

            ReadMaxTsdr();

            /// Auslesen aller unterstützen Baudraten
            ReadSupportedBaudrates();

            /// Über die Keywords 'Max_Input_Len' und 'Max_Output_Len' wird der Process-IO der Station definiert
            Max_Input_Len = GsdFile.GetWordValue("max_input_len");
            Max_Output_Len = GsdFile.GetWordValue("max_output_len");
            Max_Data_Len = GsdFile.GetWordValue("max_data_len");
            // A missing or zero max_data_len falls back to the sum of the input and output
            // lengths. For example, 32 and 16 give 48. The sum is cast to ushort, so a total above
            // 65535 wraps around.
            if (Max_Data_Len == 0)
                Max_Data_Len = (ushort)(Max_Input_Len + Max_Output_Len);

            ModulOffset = GsdFile.GetIntValue("modul_offset");

            Min_Slave_Intervall = GsdFile.GetWordValue("min_slave_intervall");

            ImageSource = GsdFile.GetStringValue("bitmap_device");

            /// Das Keyword 'Fail_Safe' definiert für ein D P -Slave, ob 'F a il_ S a fe'-Betrieb unterstützt wird. 
            /// Der DP-Master hat über SET_PRM allerdings die Möglichkeit, einen Fail_Safe-fakompatiblen Slave in
            /// den 'F a il_ S a fe'-Betrieb zu schalten
            FailSafe = GsdFile.GetByteValue("fail_safe");

            /// Das Keyword 'Max_Diag_Data_Len' definiert für diesen Slave die maximal mögliche Länge der Extended Field-
            /// bus-spezifischen Diagnose. Der Mindestwert beträgt 6.
            MaxDiagDataLen = GsdFile.GetWordValue("max_diag_data_len");

            /// Über das Keyword 'Freeze_Mode_Supp' wird gekennzeichnet, ob mit diesem Slave der Command 'Freeze' verwen-
            /// det werden kann.
            FreezeModeSupp = GsdFile.GetByteValue("freeze_mode_supp");

            /// Über das Keyword 'Sync_Mode_Supp' oder "Isochron_Mode_Supp können DP-Slaves mit der entsprechenden
            /// Funktionalität gekennzeichnet werden.
            SyncModeSupp = GsdFile.GetByteValue("sync_mode_supp");

            /// Der Herstellerkennung, Parameter Ident_Number.
            PNOIdentNr = GsdFile.GetWordValue("ident_number");

            if (!istDezentraleStation)
            {
                /// Ist die Station modular aufgebaut?
                IstModular = GsdFile.GetBoolValue("modular_station");

                /// Anzahl der maximal belegbaren Steckplätze
                AnzSteckPlaetze = (byte)GsdFile.GetWordValue("max_module");

                // A missing max_module value reads as 0 and is raised to 1, so there is always at
                // least one slot.
                if (AnzSteckPlaetze == 0)
                {
                    /// in GSD-Dateien für modulare Stationen ist der Wert manchmal nicht gesetzt, der Defaultwert aus der 
                    /// IEC 61784-1-Norm ist aber 16. Für 1_n-fix-Stationen wird zunächst einmal nur 1 angenommen. Die
                    /// Anzahl der Plätze ergibt ich dann aus der Anzahl der Module in der GSD
                    AnzSteckPlaetze = 1;
                }
            }

            // This order matters. ReadDefaultUserParamData sets ParamDataConst from user_prm_data
            // first, and the definition step then replaces it with the assembled const entries
            // whenever any exist.
            ReadDefaultUserParamData();
            ReadDefaultUserParamDataDefinition();

            if (KannDPV1 && GsdRevision >= 3)
            {
                // ParamDataConst[0] is patched only when the data holds at least 3 bytes. It sets
                // the watchdog, fail-safe and DPV1-enable bits from the values read above, where
                // each bit is set only for the value 1.
                if (AnzBytesParamDataConst >= 3 && ParamDataConst != null)
                {
                    byte param = ParamDataConst[0];
                    param = ByteHelper.SetBit(param, (byte)VPGsdConstants.DPV1_WATCH_DOG_BASIS_1MS_BIT_POS,
                        DPV1_WatchdogBasisIst1ms == 1);
                    param = ByteHelper.SetBit(param, (byte)VPGsdConstants.DPV1_FAIL_SAFE_BIT_POS,
                        FailSafe == 1);
                    param = ByteHelper.SetBit(param, (byte)VPGsdConstants.DPV1_DPV1_ENABLE_BIT_POS,
                        DPV1_C1ReadWriteSupp == 1);
                    ParamDataConst[0] = param;
                }
            }

            // This is the same array instance, not a copy, so the bit patch above also shows up in
            // HexParameterString.
            HexParamer = ParamDataConst;

            ReadModules();

            return true;
        }

        /// <summary>
        /// Methode zum Auslesen der Moduldefinitionsdaten
        /// </summary>    
        private void ReadModules()
        {
            // Decentral stations (type 1) get no module list, so Modules and AnzahlModuleInGSD
            // stay unset.
            if (Moduletype != 1)
            {
                AnzahlModuleInGSD = (ushort)GsdFile.CountOfModules;

                Modules = GsdFile.Modules;
            }
        }

        /// <summary>
        /// Methode zum Einlesen der Uservorgabewerte-Daten
        /// </summary>        
        private void ReadDefaultUserParamData()
        {
            /// user_prm_data_len maximale Vorgabewertelänge in Bytes
            AnzBytesParamDataConst = GsdFile.GetWordValue("user_prm_data_len");

            /// Uservorgabe_Data (Vorgabewerte, hexadezimaler Wert)
            ParamDataConst = GsdFile.GetByteArrayValue("user_prm_data");

            /// max_user_prm_data_len maximale Moduluservorgabewertelänge in Bytes
            AnzMaxBytesParamDataConst = GsdFile.GetWordValue("max_user_prm_data_len");
        }

        /// <summary>
        /// Definition der Default Parameter
        /// </summary>
        private void ReadDefaultUserParamDataDefinition()
        {
            int paramDataLength = 0;

            Byte[] paramDataTotal = null;

            // The loop keeps the offset of the last entry, and the length of that entry's values
            // is added to it. This assumes the last entry ends furthest out. For example, offsets
            // 0 and 5 with a last entry of 3 bytes give 8 bytes. An entry placed beyond that end
            // would make Array.Copy throw.
            GsdFile.StationParamConstEntries.ForEach(e => paramDataLength = e.Offset);

            paramDataLength += GsdFile.StationParamConstEntries.LastOrDefault()?.Values.Length ?? 0;
            if (paramDataLength > 0)
            {
                paramDataTotal = new Byte[paramDataLength];

                foreach (var paramConstEntry in GsdFile.StationParamConstEntries)
                {
                    Array.Copy(paramConstEntry.Values, 0, paramDataTotal, paramConstEntry.Offset,
                        paramConstEntry.Values.Length);
                }
            }

            // If there are no const entries, or the computed length is 0, the user_prm_data values
            // read before are kept.
            if (paramDataTotal != null)
            {
                ParamDataConst = paramDataTotal;
                AnzBytesParamDataConst = (ushort)paramDataTotal.Length;
            }
            
            /// keywordliste ext_user_prm_data_Konstanten'
            AnzahlExtUserPrmDataRefAngaben = (ushort)GsdFile.StationRefernceEntries.Count;
            ExtUserPrmDataRefAngaben = GsdFile.StationRefernceEntries;

            /// Gruppe 1 muss immer vorhanden sein!
            ParameterGroups = new Collection<Collection<IVPExternalParameterDefinition>>();
            var group1 = new Collection<IVPExternalParameterDefinition>();

            // Every reference entry goes into a single group, which is added even when it stays
            // empty, so ParameterGroups always has exactly one group.
            foreach (var refernceEntry in ExtUserPrmDataRefAngaben)
            {
                VPGsdParamDataEntry paramData = GsdFile.GetParamData(refernceEntry.Number);
                
                group1.Add(new VPGsdParameter(paramData, (uint)refernceEntry.Offset));
            }

            ParameterGroups.Add(group1);
        }

        /// <summary>
        /// Methode zum Auslesen der 'Supported_Baudrate'-Keywords
        /// </summary>
        private void ReadSupportedBaudrates()
        {
            ushort suppBaudrateWord = 0;
            byte byteLow = 0;
            byte byteHigh = 0;
            bool value = false;

            value = GsdFile.GetBoolValue("9.6_supp");
            byteLow = ByteHelper.SetBit(byteLow, VPGsdConstants.DP_BAUDRATE_BITSTELLE_WORD_9_6, value);

            value = GsdFile.GetBoolValue("19.2_supp");
            byteLow = ByteHelper.SetBit(byteLow, VPGsdConstants.DP_BAUDRATE_BITSTELLE_WORD_19_2, value);

            value = GsdFile.GetBoolValue("45.45_supp");
            byteLow = ByteHelper.SetBit(byteLow, VPGsdConstants.DP_BAUDRATE_BITSTELLE_WORD_45_45, value);

            value = GsdFile.GetBoolValue("93.75_supp");
            byteLow = ByteHelper.SetBit(byteLow, VPGsdConstants.DP_BAUDRATE_BITSTELLE_WORD_93_75, value);

            value = GsdFile.GetBoolValue("187.5_supp");
            byteLow = ByteHelper.SetBit(byteLow, VPGsdConstants.DP_BAUDRATE_BITSTELLE_WORD_187_5, value);

            value = GsdFile.GetBoolValue("500_supp");
            byteLow = ByteHelper.SetBit(byteLow, VPGsdConstants.DP_BAUDRATE_BITSTELLE_WORD_500, value);

            value = GsdFile.GetBoolValue("1.5m_supp");
            byteLow = ByteHelper.SetBit(byteLow, VPGsdConstants.DP_BAUDRATE_BITSTELLE_WORD_1_5M, value);

            value = GsdFile.GetBoolValue("3m_supp");
            byteLow = ByteHelper.SetBit(byteLow, VPGsdConstants.DP_BAUDRATE_BITSTELLE_WORD_3M, value);

            value = GsdFile.GetBoolValue("6m_supp");
            // 6M and 12M have bit positions of 8 or more in the word, so 8 is subtracted to
            // address them inside the high byte.
            byteHigh = BitHelper.SetBit(byteHigh, (byte)(VPGsdConstants.DP_BAUDRATE_BITSTELLE_WORD_6M - 8), value);

            value = GsdFile.GetBoolValue("12m_supp");
            byteHigh = BitHelper.SetBit(byteHigh, (byte)(VPGsdConstants.DP_BAUDRATE_BITSTELLE_WORD_12M - 8), value);

            // The low byte carries the baud rates up to 3M and the high byte carries 6M and 12M.
            suppBaudrateWord = ByteHelper.Instance.MakeUShort(byteLow, byteHigh);

            SuppBaudrateWord = suppBaudrateWord;
        }

        /// <summary>
        /// Methode, welche die Übertragungszeitrate einliest
        /// </summary>
        private void ReadMaxTsdr()
        {
            MaxTsdr = new VPGsdTsdrValues();
            MaxTsdr.MaxTsdr_9_6 = GsdFile.GetIntValue("maxtsdr_9.6");
            MaxTsdr.MaxTsdr_19_2 = GsdFile.GetIntValue("maxtsdr_19.2");
            MaxTsdr.MaxTsdr_45_45 = GsdFile.GetIntValue("maxtsdr_45.45");
            MaxTsdr.MaxTsdr_93_75 = GsdFile.GetIntValue("maxtsdr_93.75");
            MaxTsdr.MaxTsdr_187_5 = GsdFile.GetIntValue("maxtsdr_187.5");
            MaxTsdr.MaxTsdr_500 = GsdFile.GetIntValue("maxtsdr_500");
            MaxTsdr.MaxTsdr_1_5M = GsdFile.GetIntValue("maxtsdr_1.5m");
            MaxTsdr.MaxTsdr_3M = GsdFile.GetIntValue("maxtsdr_3m");
            MaxTsdr.MaxTsdr_6M = GsdFile.GetIntValue("maxtsdr_6m");
            MaxTsdr.MaxTsdr_12M = GsdFile.GetIntValue("maxtsdr_12m");

            // The indexer reads only this array, so it returns 0 for every index until CreateArray
            // runs.
            MaxTsdr.CreateArray();
        }

        /// <summary>
        /// Macht einen Versuch, indem wir, falls vorhanden, in der in der Beschreibung nach der GSD-Version suchen
        /// </summary>
        public string GetGsdVersionFromDescription()
        {
            // Description must not be null, because Regex.Match throws on a null input. The first
            // numbered group is the named version group, since named groups are numbered after the
            // unnamed ones.
            Match match = Regex.Match(Description, @"[\w\s]+[:||\s]+(?<version>\d+\.\d+)");

            if (match.Success)
            {
                return match.Groups[1].Value;
            }

            return null;
        }


        public override string ToString()
        {
            // Slave_Family_Name is filled only by ReadStationValues, so after
            // ReadMajorInformations that part is empty.
            return $"{GsdType} - {Description} [{VendorName} - {Slave_Family_Name}]";
        }


        /// <summary>
        /// GSD-Stationstypen
        /// </summary>
        public enum EVPGsdStationType
        {
            /// <summary>
            /// The enum values differ from the raw slave_family codes, for example code 1 maps to
            /// DRIVES (3). Casting one to the other is therefore not possible.
            /// </summary>
            GENERAL = 0,
            IO = 1,
            SWITCH_DEVICES = 2,
            DRIVES = 3,
            VENTILE = 4,
            REGLER = 5,
            MMI = 6,
            ENCODER = 7,
            NCRC = 8,
            GATEWAY = 9,
            SPS = 10,
            IDENTSYSTEMS = 11 /// Identification Systems
        }
    }

}
