/*
 * Lets the user choose, for one slave, a port connection and an output port within it. The caller
 * adds connections one at a time through AddPortConnection. Each connection becomes a
 * ParentOutputPort named after its input port, holding named entries for its output ports.
 * Choosing a parent replaces the second list with that parent's output ports and preselects the
 * first one. OK needs a selected parent and sets DialogResult to EOk.
 */
namespace EcViewModel.DialogsVM
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;

    using EcCore;

    using EcViewModel.DialogService;
    using EcViewModel.ItemVM;

    public class PortSelectDialogViewModel : ViewModelBase
    {
        public class ParentOutputPort
        {
            public string Name { get; set; }
            public ObservableCollection<SlaveOutputPort> OutputPorts { get; set; }
            public EcTree.PortConnection PortConnection { get; set; }

            /// <summary>
            /// Builds the display name "device / port" for the connection's input port, and one
            /// SlaveOutputPort entry per output port in the same order.
            /// </summary>
            public ParentOutputPort(EcTree.PortConnection portConnection)
            {
                this.PortConnection = portConnection;
                this.OutputPorts = new ObservableCollection<SlaveOutputPort>();

                this.Name = string.Format("{0} / {1}", this.PortConnection.InputPort.DeviceName, GetPortName(this.PortConnection.InputPort));

                foreach (var outputPort in this.PortConnection.OutputPorts)
                {
                    this.OutputPorts.Add(new SlaveOutputPort
                                         {
                                             Name = string.Format("{0} / {1}", outputPort.DeviceName, GetPortName(outputPort)),
                                             OutputPort = outputPort
                                         });
                }
            }

            /// <summary>
            /// Resolves a readable port name. The master device always shows as "B". A port whose
            /// owner is not an EcSlave, or whose PortName matches no slave port, shows as "Undef".
            /// EEbus ports return the plain name; other ports get the slave's port label appended
            /// when there is one, so name X1 with label IN gives "X1 IN".
            /// </summary>
            private static string GetPortName(EcTree.PortConnection.Port outputPort)
            {
                if (outputPort.DeviceName.Equals("MASTER"))
                {
                    return "B";
                }

                var slave = outputPort.Slave as EcSlave;
                if (slave == null)
                {
                    return "Undef";
                }

                var slavePort = slave.Ports.FirstOrDefault(p => p.Name == outputPort.PortName);
                if (slavePort == null)
                {
                    return "Undef";
                }

                var portName = CfgSlaveGeneralViewModel.GetPortName(EcResources.Language.EcLanguageManager.Instance, slave, slavePort);
                if (slavePort.Type == EcSlave.SlavePort.PortType.EEbus)
                {
                    return portName;
                }
                else
                {
                    var portLabelOfSlave = CfgSlaveGeneralViewModel.GetPortLabelOfSlave(slave, slavePort.Name);
                    if (string.IsNullOrEmpty(portLabelOfSlave))
                    {
                        return string.Format("{0}", portName);
                    }

                    return string.Format("{0} {1}", portName, portLabelOfSlave);
                }
            }
        }

        public class SlaveOutputPort
        {
            public string Name { get; set; }
            public EcTree.PortConnection.Port OutputPort { get; set; }
        }

        private ICommand _okCommand;
        private ICommand _cancelCommand;

        private ObservableCollection<ParentOutputPort> _parentOutputPorts;
        private ParentOutputPort _selectedParentOutputPort;

        private ObservableCollection<SlaveOutputPort> _outputPortsOfSlaves;
        private SlaveOutputPort _selectedOutputPortOfSlaves;

        public PortSelectDialogViewModel(EcSlave slave)
        {
            this.Slave = slave;
            this.DialogResult = DialogResult.ECancel;
            this.ParentOutputPorts = new ObservableCollection<ParentOutputPort>();
            this.OutputPortsOfSlaves = new ObservableCollection<SlaveOutputPort>();
        }

        public ICommand OkCommand
        {
            get
            {
                return this._okCommand ?? (this._okCommand = new RelayCommand(param => this.Ok(), param => this.CanOk));
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return this._cancelCommand ?? (this._cancelCommand = new RelayCommand(param => this.Cancel(), param => this.CanClose));
            }
        }

        /// <summary>
        /// OK is possible once a parent connection is selected; a selected output port is not
        /// required.
        /// </summary>
        private bool CanOk
        {
            get { return this.SelectedParentOutputPort != null; }
        }

        public ObservableCollection<ParentOutputPort> ParentOutputPorts
        {
            get { return this._parentOutputPorts; }

            set
            {

                if (this._parentOutputPorts != value)
                {
                    this._parentOutputPorts = value;
                    this.OnPropertyChanged("ParentOutputPorts");
                }
            }
        }

        public ParentOutputPort SelectedParentOutputPort
        {
            get { return this._selectedParentOutputPort; }
            set
            {
                // The new selection must not be null, because its OutputPorts collection is used
                // directly as the second list. The same instance is shared rather than copied, and
                // its first port, if any, becomes selected.
                if (this._selectedParentOutputPort != value)
                {
                    this._selectedParentOutputPort = value;
                    this.OnPropertyChanged("SelectedParentOutputPort");

                    this.OutputPortsOfSlaves = this._selectedParentOutputPort.OutputPorts;

                    if (this.OutputPortsOfSlaves.Count > 0)
                    {
                        this.SelectedOutputPortOfSlaves = this.OutputPortsOfSlaves[0];
                    }
                    else
                    {
                        this.SelectedOutputPortOfSlaves = null;
                    }
                }
            }
        }

        public ObservableCollection<SlaveOutputPort> OutputPortsOfSlaves
        {
            get { return this._outputPortsOfSlaves; }
            set
            {
                if (this._outputPortsOfSlaves != value)
                {
                    this._outputPortsOfSlaves = value;
                    this.OnPropertyChanged("OutputPortsOfSlaves");
                    this.OnPropertyChanged("OutputPortsOfSlavesEnabled");
                }
            }
        }

        /// <summary>
        /// Derived from the current list's count, and re-announced whenever the list is replaced.
        /// </summary>
        public bool OutputPortsOfSlavesEnabled
        {
            get { return this.OutputPortsOfSlaves.Count > 0; }
        }

        public SlaveOutputPort SelectedOutputPortOfSlaves
        {
            get { return this._selectedOutputPortOfSlaves; }
            set
            {
                if (this._selectedOutputPortOfSlaves != value)
                {
                    this._selectedOutputPortOfSlaves = value;
                    this.OnPropertyChanged("SelectedOutputPortOfSlaves");
                }
            }
        }

        /// <summary>
        /// Starts as ECancel; Cancel leaves it unchanged and Ok sets EOk.
        /// </summary>
        public DialogResult DialogResult { get; set; }
        public EcSlave Slave { get; private set; }

        private void Cancel()
        {
            this.OnRequestClose();
        }

        private void Ok()
        {
            this.DialogResult = DialogResult.EOk;
            this.OnRequestClose();
        }

        /// <summary>
        /// Every call selects the first connection again. When the first connection is already
        /// selected, the setter does nothing, so in practice only the first call fills the
        /// output-port list.
        /// </summary>
        public void AddPortConnection(EcTree.PortConnection portConnection)
        {
            this.ParentOutputPorts.Add(new ParentOutputPort(portConnection));
            this.SelectedParentOutputPort = this.ParentOutputPorts[0];
        }
    }
}
