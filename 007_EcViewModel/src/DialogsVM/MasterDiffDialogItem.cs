namespace EcViewModel.DialogsVM
{
    using System.Windows.Media;

    /// <summary>
    /// Item for diff lists
    /// </summary>
    public class MasterDiffDialogItem
    {
        /// <summary>
        /// Name of the slave
        /// </summary>
        public string Name
        {
            get;
            set;
        }


        /// <summary>
        /// Name of the configured slave
        /// </summary>
        public string CfgSlave
        {
            get;
            set;
        }


        /// <summary>
        /// Revision No. of the configured slave in the config file
        /// </summary>
        public string CfgSlaveRev
        {
            get;
            set;
        }


        /// <summary>
        /// Configured Station Alias
        /// </summary>
        public string CfgSlaveAlias
        {
            get;
            set;
        }


        /// <summary>
        /// Name of the slave on the bus
        /// </summary>
        public string BusSlave
        {
            get;
            set;
        }


        /// <summary>
        /// Revision No. of the configured slave on the bus
        /// </summary>
        public string BusSlaveRev
        {
            get;
            set;
        }

        
        /// <summary>
        /// Station Alias of the slave on the bus
        /// </summary>
        public string BusSlaveAlias
        {
            get;
            set;
        }


        /// <summary>
        /// Brush used for this row in the diff list.
        /// </summary>
        public Brush Color
        {
            get;
            set;
        }
    }
}
