using System.Collections.Generic;
using System.Net;
using Pelnolia.Fieldbus.VPEtherCAT.Data;
using Pelnolia.S7System.S7Configuration;

namespace Pelnolia.Fieldbus.EtherCAT.Addon
{
    //*********************************************************************
    /// <summary>
    /// Klasse VPSimaticData
    /// </summary>
    //*********************************************************************
    public class VPSimaticData
    {
        /// <summary>
        /// Values match the 32-bit big-endian identifier read from the configuration block at the
        /// module ident offset; other identifiers cast to unnamed enum values.
        /// </summary>
        public enum EVPPlcSystemFamily
        {
            System300S = 0x0A000C01,
            SystemSlio = 0x7200C204,
            // The names the program (019) switches on.
            Classic = System300S,
            Slio = SystemSlio,
        }
        //*********************************************************************
        /// <summary>
        /// Gets or sets the path des Projektes.
        /// </summary>
        /// <value>The project path.</value>
        //*********************************************************************
        public string ProjectPath { get; set; }
        //*********************************************************************
        /// <summary>
        /// Gets or sets the device id.
        /// </summary>
        /// <value>The device id.</value>
        //*********************************************************************
        public string DeviceID { get; set; }
        //*********************************************************************
        /// <summary>
        /// Gets or sets the plc id.
        /// </summary>
        /// <value>The plc id.</value>
        //*********************************************************************
        public string PlcID { get; set; }
        //*********************************************************************
        /// <summary>
        /// Gets or sets the name der SPS.
        /// </summary>
        /// <value>The name of the PLC.</value>
        //*********************************************************************
        public string PlcName { get; set; }
        //*********************************************************************
        /// <summary>
        /// Gets or sets the type der SPS.
        /// </summary>
        /// <value>The type of the PLC.</value>
        //*********************************************************************
        public string PlcType { get; set; }
        //*********************************************************************
        /// <summary>
        /// Gets or sets the plc system family type.
        /// </summary>
        /// <value>The plc system family type.</value>
        //*********************************************************************
        public EVPPlcSystemFamily PlcSystemFamilyType { get; set; }
        //*********************************************************************
        /// <summary>
        /// Gets or sets the ip address des CPs.
        /// </summary>
        /// <value>The ip address CP.</value>
        //*********************************************************************
        public IPAddress IpAddressCp { get; set; }
        //*********************************************************************
        /// <summary>
        /// Gets or sets the ip address des Profinet Controllers.
        /// </summary>
        /// <value>The ip address profinet controller.</value>
        //*********************************************************************
        public IPAddress IpAddressProfinetController { get; set; }
        //*********************************************************************
        /// <summary>
        /// Gets or sets the name der Station.
        /// </summary>
        /// <value>The name of the station.</value>
        //*********************************************************************
        public string StationName { get; set; }
        //*********************************************************************
        /// <summary>
        /// Gets or sets the subsystem id des CPUs.
        /// </summary>
        /// <value>The subsystem id.</value>
        //*********************************************************************
        public string SubsystemID { get; set; }
        //*********************************************************************
        /// <summary>
        /// Gets or sets the name des SDB Ordners der SPS.
        /// </summary>
        /// <value>The name of the SDB folder.</value>
        //*********************************************************************
        public string SdbFolderName { get; set; }
        //*********************************************************************
        /// <summary>
        /// Gets or sets the number des Profinet Devices.
        /// </summary>
        /// <value>The device number.</value>
        //*********************************************************************
        public string DeviceNumber { get; set; }
        //*********************************************************************
        /// <summary>
        /// Gets or sets the config file.
        /// </summary>
        /// <value>The config file.</value>
        //*********************************************************************
        public string ConfigFile { get; set; }

        //*********************************************************************
        /// <summary>
        /// Gets or sets the IO system number.
        /// </summary>
        /// <value>The IO system number.</value>
        //*********************************************************************
        public byte IoSystemNumber { get; set; }

        //*********************************************************************
        /// <summary>
        /// Gets the siemens s7 input address ranges.
        /// </summary>
        /// <value>The siemens s7 input address ranges.</value>
        //*********************************************************************
        public List<VPAddressRange> S7InputAddressRanges { get; private set; }
        //*********************************************************************
        /// <summary>
        /// Gets the siemens s7 output address ranges.
        /// </summary>
        /// <value>The siemens s7 output address ranges.</value>
        //*********************************************************************
        public List<VPAddressRange> S7OutputAddressRanges { get; private set; }
        //*********************************************************************
        /// <summary>
        /// Gets the siemens s7 diagnostic address ranges.
        /// </summary>
        /// <value>The siemens s7 diagnostic address ranges.</value>
        //*********************************************************************
        public List<VPAddressRange> S7DiagnosticAddressRanges { get; private set; }

        //*********************************************************************
        /// <summary>
        /// Gets or sets the sdbs.
        /// </summary>
        /// <value>The sdbs.</value>
        //*********************************************************************
        public IEnumerable<IVPS7SystemDataBlock> Sdbs { get; set; }

        //*********************************************************************
        /// <summary>
        /// Gets or sets the current language.
        /// </summary>
        /// <value>The current language.</value>
        //*********************************************************************
        public string CurrentLanguage { get; set; }


        public int InputProcessImageSize { get; set; }
        public int OutputProcessImageSize { get; set; }

        //*********************************************************************
        /// <summary>
        /// Initializes a new instance of the <see cref="VPSimaticData"/> class.
        /// </summary>
        //*********************************************************************
        public VPSimaticData()
        {
            // Lists are created here so callers can add ranges without null checks; the setters
            // are private, so the list instances are never replaced from outside.
            S7DiagnosticAddressRanges = new List<VPAddressRange>();
            S7OutputAddressRanges = new List<VPAddressRange>();
            S7InputAddressRanges = new List<VPAddressRange>();
            // Default language when the caller sets none.
            CurrentLanguage = "en";
        }
    }
}
