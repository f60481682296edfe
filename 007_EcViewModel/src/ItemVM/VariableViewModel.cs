using System;
using System.Linq;
using EcCore;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// ViewModel class for one process variable of a variables list; online it reads, writes,
    /// forces and watches the variable's value in the running process image.
    /// </summary>
    public class VariableViewModel : ViewModelBase
    {
        /// <summary>
        /// Online access to the variable's slave; null offline.
        /// </summary>
        private readonly EcSlaveDiagVariables _diagVariables;
        private object _value;

        public VariableViewModel(EcSlaveCfgVariables.Variable processVariable, bool online = false)
        {
            ProcessVariable = processVariable;
            if (processVariable.Slave != null)
            {
                CustomProperties = EcCustomPropertyList.CreateVariablesHelper(processVariable.Slave.CustomProperties, processVariable);
                if (online)
                {
                    _diagVariables = EcSlaveDiagVariables.Create(processVariable.Slave);
                }
            }
        }

        /// <summary>
        /// The process variable shown by this item.
        /// </summary>
        public EcSlaveCfgVariables.Variable ProcessVariable { get; private set; }

        /// <summary>
        /// Custom properties of the process variable, kept in its slave's property list.
        /// </summary>
        public IEcCustomPropertyList CustomProperties { get; private set; }

        public string Name => ProcessVariable.Name;
        public string Path => ProcessVariable.Path;
        public string DataType => ProcessVariable.DataType;
        public uint Offset => ProcessVariable.Offset;
        public uint Size => ProcessVariable.Size;
        public bool IsInput => ProcessVariable.IsInput;
        public string Comment => ProcessVariable.Comment;

        /// <summary>
        /// The names of the aliases defined on the variable.
        /// </summary>
        public string Aliases => string.Join(", ", ProcessVariable.AliasList.Select(a => a.Name));

        /// <summary>
        /// Online: the value last read (ReadValue); a new value is written to the process image,
        /// or forced there while the variable is forced. Offline null.
        /// </summary>
        public object Value
        {
            get { return _value; }
            set
            {
                if (_diagVariables == null || value == null)
                {
                    return;
                }
                if (IsForced ? _diagVariables.ForceValue(ProcessVariable, value) : _diagVariables.WriteValue(ProcessVariable, value))
                {
                    _value = value;
                }
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Online: forcing holds the current value in the process image until released.
        /// </summary>
        public bool IsForced
        {
            get { return ProcessVariable.IsForced; }
            set
            {
                if (_diagVariables == null || value == ProcessVariable.IsForced)
                {
                    return;
                }
                if (value ? _diagVariables.ForceValue(ProcessVariable, _value ?? _diagVariables.ReadValue(ProcessVariable)) : _diagVariables.ReleaseItem(ProcessVariable))
                {
                    ProcessVariable.IsForced = value;
                }
                OnPropertyChanged("IsForced");
            }
        }

        /// <summary>
        /// Online: whether the master keeps the variable in its watch list.
        /// </summary>
        public bool IsInWatchlist
        {
            get { return ProcessVariable.IsInWatchlist; }
            set
            {
                if (_diagVariables == null || value == ProcessVariable.IsInWatchlist)
                {
                    return;
                }
                if (value ? _diagVariables.AddVariableToWatchlist(ProcessVariable) : _diagVariables.RemoveVariableFromWatchlist(ProcessVariable))
                {
                    ProcessVariable.IsInWatchlist = value;
                }
                OnPropertyChanged("IsInWatchlist");
            }
        }

        /// <summary>
        /// Online: reads the variable's value from the process image.
        /// </summary>
        public void ReadValue()
        {
            if (_diagVariables != null)
            {
                _value = _diagVariables.ReadValue(ProcessVariable);
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Lets every binding read the variable and its custom properties again.
        /// </summary>
        public void Refresh()
        {
            OnPropertyChanged("");
        }
    }
}
