/*
 * Collects configuration data about one PLC in a Simatic project, then writes and removes system
 * data blocks (SDBs) for an EtherCAT addon. GetAllSimaticInfo reads six values from the TPF helper
 * and builds the EtherCAT folder, ID file and config file paths from the project path and the PLC
 * identifier. It then fills the shared VPSimaticData from the database, filesystem, PLC info and
 * device data helpers, and sets Status and the status text. InsertSdbs and DeleteSdBs use the
 * paths and folder name that this call stores, so it has to run first with a non-empty project
 * path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using Pelnolia.Fieldbus.VPEtherCAT.Data;
using Pelnolia.S7System.S7Configuration;
using IO = System.IO;

namespace Pelnolia.Fieldbus.EtherCAT.Addon
{
    /// <summary>
    /// Raises PropertyChanged only for StatusString, so changes to Status and Data reach no
    /// listener.
    /// </summary>
    public class VPSimaticInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Points to the "EtherCAT" folder under the project path and is set only when
        /// GetAllSimaticInfo gets a non-empty project path.
        /// </summary>
        private string _etherCATProjectPath;
        /// <summary>
        /// The per-PLC ID file. For example, PLC ID "{AB12}" gives "SDBIDs_AB12.xml".
        /// </summary>
        private string _idFile;
        /// <summary>
        /// Loaded from the ID file again on each DeleteSdBs call.
        /// </summary>
        private List<int> _sdbIDs;
        private string _statusString;
        private readonly VPTPF _tpf = new VPTPF();
        private readonly VPSimaticDatabase _simDatabase = new VPSimaticDatabase();
        private readonly VPSimaticFilesystem _simFilesystem = new VPSimaticFilesystem();
        private readonly VPConverter _conv = new VPConverter();
        private readonly VPEtherCATDeviceData _simEa = new VPEtherCATDeviceData();
        private readonly VPSimaticData _simData = new VPSimaticData();

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }


        public bool Status { get; set; }

        public VPSimaticData Data => _simData;


        public string StatusString
        {
            get
            {
                // A null backing field is returned as an empty string, so readers never get null.
                if (_statusString != null)
                {
                    return _statusString;
                }
                return "";
            }
            set
            {
                _statusString = value;
                OnPropertyChanged(new PropertyChangedEventArgs("StatusString"));
            }
        }


        public void GetAllSimaticInfo()
        {
            var objTpfInfos = _tpf.GetAllTPFInfo();
            // The TPF values come in a fixed order, from index 0 (project path) to index 5
            // (language).
            Data.ProjectPath = objTpfInfos[0];
            Data.PlcID = objTpfInfos[1];
            Data.DeviceID = objTpfInfos[2];
            Data.SubsystemID = objTpfInfos[3];
            Data.PlcName = objTpfInfos[4];
            Data.CurrentLanguage = objTpfInfos[5];
            if (Data.ProjectPath != string.Empty)
            {
                // Trim removes braces only at the ends, so "{1234}" becomes "1234" in both file
                // names.
                string plcIdentifier = Data.PlcID.Trim(new char[]
                {
                    '{',
                    '}'
                });
                _etherCATProjectPath = Path.Combine(Data.ProjectPath, "EtherCAT");
                _idFile = Path.Combine(_etherCATProjectPath, string.Format("SDBIDs_{0}.xml", plcIdentifier));
                Data.ConfigFile = Path.Combine(_etherCATProjectPath, string.Format("{0}.ecc", plcIdentifier));
                // The offset found for this PLC goes into ReadLinkhrs, and ReadLinks turns that
                // result into the SDB folder name.
                int offSet = _simDatabase.GetOffset(Data.ProjectPath, Data.PlcID);
                Data.SdbFolderName = _simFilesystem.ReadLinks(Data.ProjectPath,
                    _simFilesystem.ReadLinkhrs(Data.ProjectPath, offSet));
                var plcInfo = new VPSimaticPlcInfo();
                plcInfo.Load(Data.ProjectPath, Data.SdbFolderName);
                if (string.IsNullOrEmpty(plcInfo.PlcType))
                {
                    Status = false;
                    // The failure paths write the field and not the property, so they raise no
                    // PropertyChanged for their message.
                    _statusString = "Typ der PLC konnte nicht ermittelt werden";
                    return;
                }
                Data.PlcType = plcInfo.PlcType;
                Data.StationName = plcInfo.StationName;
                Data.IpAddressCp = plcInfo.IpAddressCp;
                Data.IpAddressProfinetController = plcInfo.IpAddressProfinetController;
                Data.DeviceNumber = _simDatabase.GetDeviceNumber(Data.ProjectPath, Data.DeviceID);
                // The raw device number from the database is replaced by the output of
                // AsciiTextToDec.
                Data.DeviceNumber = _conv.AsciiTextToDec(Data.DeviceNumber);
                _simEa.GetDeviceData(Data.ProjectPath, Data.SdbFolderName);
                Data.PlcSystemFamilyType = _simEa.SystemFamily;
                Data.IoSystemNumber = _simEa.NetworkId;
                // The lists are cleared before AddRange so that repeated calls don't add onto
                // ranges from an earlier read.
                Data.S7DiagnosticAddressRanges.Clear();
                Data.S7OutputAddressRanges.Clear();
                Data.S7InputAddressRanges.Clear();
                Data.S7DiagnosticAddressRanges.AddRange(_simEa.S7DiagnosticAddressRanges);
                Data.S7InputAddressRanges.AddRange(_simEa.S7InputAddressRanges);
                Data.S7OutputAddressRanges.AddRange(_simEa.S7OutputAddressRanges);
                Data.InputProcessImageSize = plcInfo.InputProcessImageSize;
                Data.OutputProcessImageSize = plcInfo.OutputProcessImageSize;

                // The read fails when the project folder no longer exists or no EA addresses were
                // found.
                if (!IO.Directory.Exists(Data.ProjectPath) ||
                    _simEa.EaAddressesList.Count == 0 ||
                    string.IsNullOrEmpty(plcInfo.PlcType))
                {
                    Status = false;
                    _statusString = "Fehler beim auslesen der Daten des Simatic Manager";
                    return;
                }
                // Success needs at least one input or output range. Diagnostic ranges alone leave
                // Status false.
                if (_simEa.S7InputAddressRanges.Count != 0 || _simEa.S7OutputAddressRanges.Count != 0)
                {
                    Status = true;
                    _statusString = "Daten des Simatic Manager erfolgreich ausgelesen";
                    return;
                }
                Status = false;
                _statusString = "Fehler beim auslesen der Daten des Simatic Manager";
            }
            else
            {
                Status = false;
                _statusString = "Fehler beim auslesen der Daten des Simatic Manager";
            }
        }

        public void InsertSdbs()
        {
            var idEntries = new List<string>();
            // When Sdbs is empty, no ID file is written and only the message is set.
            if (Data.Sdbs.Count() != 0)
            {
                try
                {
                    foreach (IVPS7SystemDataBlock sdb in Data.Sdbs)
                    {
                        // The database insert runs first because the number it returns names the
                        // block file and is recorded as invariant-culture text.
                        int sdbNumber = _simDatabase.InsertSDB(Data.ProjectPath, Data.SdbFolderName, sdb);
                        idEntries.Add(sdbNumber.ToString(CultureInfo.InvariantCulture));
                        _simFilesystem.InsertSDBFile(Data.ProjectPath, Data.SdbFolderName, sdb, sdbNumber);
                    }
                }
                finally
                {
                    // The ID file stores the inserted numbers together with the folder name, so
                    // DeleteSdBs can remove exactly these blocks later, also when a block file fails.
                    _simFilesystem.SaveSDBInformation(_etherCATProjectPath, idEntries, _idFile, Data.SdbFolderName);
                }
                // If an insert throws, the finally block saves the numbers recorded so far and the
                // exception continues upward, so this message is not set.
                StatusString = "Konfiguration erfolgreich";
                return;
            }
            StatusString = "Keine SDB Daten vorhanden";
        }


        public bool DeleteSdBs()
        {
            // When the folder or the ID file is missing, nothing is deleted and only the pending
            // check below runs.
            if (IO.Directory.Exists(_etherCATProjectPath) && File.Exists(_idFile))
            {
                var fileData = _simFilesystem.GetSDBInformation(_idFile);
                // Index 1 holds the folder name and index 0 the list of SDB numbers. Both deletes
                // use this stored folder name.
                string sdbFolderName = fileData[1].ToString();
                _sdbIDs = (List<int>)fileData[0];
                foreach (int item in _sdbIDs)
                {
                    _simDatabase.DeleteSDBs(Data.ProjectPath, sdbFolderName, item);
                    _simFilesystem.DeleteSDBFile(Data.ProjectPath, sdbFolderName, item);
                }
            }
            // Returns true when the database reports no pending blocks for the current
            // SdbFolderName. This name can differ from the stored folder name used for the deletes
            // above.
            return !_simDatabase.CheckPendingPelnoliaSdBs(Data.ProjectPath, Data.SdbFolderName);
        }
    }
}
