using System;
using EcCore;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// ViewModel class for one process variable of a variables list.
    /// </summary>
    public class VariableViewModel : ViewModelBase
    {
        public VariableViewModel(EcSlaveCfgVariables.Variable processVariable)
        {
            ProcessVariable = processVariable;
            if (processVariable.Slave != null)
            {
                CustomProperties = EcCustomPropertyList.CreateVariablesHelper(processVariable.Slave.CustomProperties, processVariable);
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
        /// Lets every binding read the variable and its custom properties again.
        /// </summary>
        public void Refresh()
        {
            OnPropertyChanged("");
        }
    }
}
