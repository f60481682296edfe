using System.Collections.ObjectModel;
using EcCore;
using EcEniEngine;
using Pelnolia.S7System.S7Variable;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.AddressManager
{
    /// <summary>
    /// A simple view model that contains information about slaves.
    /// </summary>
    public class VPEcSlaveVm
    {
        /// <summary>
        ///     Nodes
        /// </summary>
        public int NodeId { get; set; }

        /// <summary>
        ///     Slot in Ethernet Box
        /// </summary>
        public int Slot { get; set; }

        /// <summary>
        ///     Name of Slave
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///     Count of Input Pdos configured
        /// </summary>
        public int CountOfInputPdo { get; set; }

        /// <summary>
        ///     Count of Output Pdos configured
        /// </summary>
        public int CountOfOutputPdo { get; set; }

        /// <summary>
        ///     Start Adress from Inputs
        /// </summary>
        public int StartAdressInput { get; set; }

        /// <summary>
        ///     Start Adress from Inputs for S7
        /// </summary>
        public int S7StartAdressInput { get; set; }

        /// <summary>
        ///     End Adress from Inputs for S7
        /// </summary>
        public int S7EndAdressInput { get; set; }

        /// <summary>
        ///     Image size of inputs
        /// </summary>
        public int InputImageSize { get; set; }

        /// <summary>
        ///     Start Adress from Outputs
        /// </summary>
        public int StartAdressOutput { get; set; }

        /// <summary>
        ///     Start Adress from Outputs for S7
        /// </summary>
        public int S7StartAdressOutput { get; set; }

        /// <summary>
        ///     End Adress from Outputs for S7
        /// </summary>
        public int S7EndAdressOutput { get; set; }

        /// <summary>
        ///     Diagnostic address for S7
        /// </summary>
        public uint S7DiagnosticAdress { get; set; }

        /// <summary>
        ///     Diagnostic address type for S7
        /// </summary>
        public int S7DiagnosticAdressType { get; set; }

        /// <summary>
        ///     Indicator whether the Slave / Module has Diagnosis Address 
        /// </summary>
        public bool IsDiagnosticAddress { get { return S7DiagnosticAdressType == 1; } }

        /// <summary>
        ///     Image size of Outputs
        /// </summary>
        public int OutputImageSize { get; set; }

        /// <summary>
        ///     The S7 cpu variables associated with the slaves.
        /// </summary>
        public VPS7VariableCollection<VPS7HardwareVariable> S7VariablesCollection { get; set; }

        /// <summary>
        /// Gets the s7 adress input view.
        /// </summary>
        /// <value>
        /// The s7 adress input view.
        /// </value>
        public string S7AdressInputView
        {
            // An input image size of 0 shows the diagnostic address with a trailing asterisk when
            // the diagnostic type is 1, and shows nothing otherwise. A size of 1 shows only the
            // start address, and larger sizes show the stored S7 start and end.
            get
            {
                switch (InputImageSize)
                {
                    case 0:
                        // This checks the same condition as IsDiagnosticAddress. The asterisk
                        // marks a diagnostic address, so it is not read as an input range.
                        return S7DiagnosticAdressType == 1
                            ? string.Format("{0}*", S7DiagnosticAdress)
                            : string.Empty;
                    case 1:
                        return string.Format("{0}", S7StartAdressInput);
                    default:
                        return string.Format("{0} - {1}", S7StartAdressInput, S7EndAdressInput);
                }
            }
        }

        /// <summary>
        /// Gets the EtherCAT adress input view.
        /// </summary>
        /// <value>
        /// The EtherCAT adress input view.
        /// </value>
        public string EcAdressInputView
        {
            // The EtherCAT range is derived from InputPdosSize, not from a stored end address. For
            // example, start 10 with size 4 is shown as "10 - 13".
            get
            {
                // This tests InputImageSize but then formats with InputPdosSize. The two are only
                // equal when CalcInputImageSize has set both.
                if (InputImageSize == 0)
                {
                    return string.Empty;
                }
                return InputPdosSize == 1
                    ? string.Format("{0}", StartAdressInput)
                    : string.Format("{0} - {1}", StartAdressInput, StartAdressInput + InputPdosSize - 1);
            }

        }

        /// <summary>
        /// Gets the s7 adress output view.
        /// </summary>
        /// <value>
        /// The s7 adress output view.
        /// </value>
        public string S7AdressOutputView
        {
            // Unlike the input view, an output image size of 0 always gives an empty string. A
            // diagnostic address is shown only on the input side.
            get
            {
                switch (OutputImageSize)
                {
                    case 0:
                        return string.Empty;
                    case 1:
                        return string.Format("{0}", S7StartAdressOutput);
                    default:
                        return string.Format("{0} - {1}", S7StartAdressOutput, S7EndAdressOutput);
                }
            }
        }

        /// <summary>
        /// Gets the EtherCAT adress output view.
        /// </summary>
        /// <value>
        /// The EtherCAT adress output view.
        /// </value>
        public string EcAdressOutputView
        {
            // This mirrors EcAdressInputView. The end value is StartAdressOutput + OutputPdosSize
            // - 1, so start 0 with size 2 shows "0 - 1".
            get
            {
                if (OutputImageSize == 0)
                {
                    return string.Empty;
                }

                return OutputPdosSize == 1
                   ? string.Format("{0}", StartAdressOutput)
                   : string.Format("{0} - {1}", StartAdressOutput, StartAdressOutput + OutputPdosSize - 1);
            }
        }

        /// <summary>
        /// Gets the S7 diagnostic adress view.
        /// </summary>
        /// <value>
        /// The S7 diagnostic adress view.
        /// </value>
        public string S7DiagnosticAdressView
        {
            // The type number is shown raw. Only type 1 counts as a diagnostic address, as
            // IsDiagnosticAddress defines it.
            get
            {
                return string.Format("{0} [Typ: {1}]", S7DiagnosticAdress, S7DiagnosticAdressType);
            }
        }

        /// <summary>
        /// Enumeration for slave types
        /// </summary>
        public enum EVPEcSlaveVmType
        {
            Slave,
            Module
        }

        /// <summary>
        /// Kind of the S7 diagnostic address, as stored in S7DiagnosticAdressType
        /// </summary>
        public enum EVirtualLogicAddressType
        {
            Diagnostic = 1,
            Input = 2,
            Output = 3
        }

        /// <summary>
        /// Gets or sets the type of the slave.
        /// </summary>
        /// <value>
        /// The type of the slave.
        /// </value>
        public EVPEcSlaveVmType SlaveType { get; set; }

        /// <summary>
        /// Gets or sets the configuration.
        /// </summary>
        /// <value>
        /// The configuration.
        /// </value>
        public object Configuration { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is optional.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is optional; otherwise, <c>false</c>.
        /// </value>
        public bool IsOptional { get; set; }

        /// <summary>
        /// Gets or sets the owner slave.
        /// </summary>
        /// <value>
        /// The owner slave.
        /// </value>
        public VPEcSlaveVm OwnerSlave { get; set; }

        /// <summary>
        /// Gets or sets the modules. They are used for fixed modules as well as For EtherCAT Box slave's modules.
        /// </summary>
        /// <value>
        /// The modules.
        /// </value>
        public ObservableCollection<VPEcSlaveVm> Modules { get; set; }

        /// <summary>
        /// Gets or sets the input pdos.
        /// </summary>
        /// <value>
        /// The input pdos.
        /// </value>
        public System.Collections.Generic.List<EcInfoPdo> InputPdos { get; set; }

        /// <summary>
        /// Gets or sets the output pdos.
        /// </summary>
        /// <value>
        /// The output pdos.
        /// </value>
        public System.Collections.Generic.List<EcInfoPdo> OutputPdos { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is an EtherCAT Box slave.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is an EtherCAT Box slave; otherwise, <c>false</c>.
        /// </value>
        public bool IsEbusSlave { get; set; }

        /// <summary>
        /// Gets or sets the input process image identifier.
        /// </summary>
        /// <value>
        /// The input process image identifier.
        /// </value>
        public string InputProcessImageId { get; set; }

        /// <summary>
        /// Gets or sets the output process image identifier.
        /// </summary>
        /// <value>
        /// The output process image identifier.
        /// </value>
        public string OutputProcessImageId { get; set; }

        /// <summary>
        /// Gets or sets the size of the EtherCAT Master packed input pdos.
        /// </summary>
        /// <value>
        /// The input pdos size.
        /// </value>
        public int InputPdosSize { get; set; }

        /// <summary>
        /// Gets or sets the size of the EtherCAT Master packed output pdos.
        /// </summary>
        /// <value>
        /// The output pdos size.
        /// </value>
        public int OutputPdosSize { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="VPEcSlaveVm"/> class.
        /// </summary>
        public VPEcSlaveVm()
        {
            // Modules and both PDO lists are created here, so callers can add to them without
            // checking for null. S7VariablesCollection and Configuration are left null.
            this.NodeId = 0;
            this.Slot = 0;
            // "UNKNOWN" marks a record whose name was never assigned.
            this.Name = "UNKNOWN";
            this.CountOfInputPdo = 0;
            this.CountOfOutputPdo = 0;
            this.Modules = new ObservableCollection<VPEcSlaveVm>();
            this.SlaveType = EVPEcSlaveVmType.Slave;
            this.IsOptional = false;
            this.InputPdos = new System.Collections.Generic.List<EcInfoPdo>();
            this.OutputPdos = new System.Collections.Generic.List<EcInfoPdo>();
            this.InputPdosSize = 0;
            this.OutputPdosSize = 0;
        }
    }
}
