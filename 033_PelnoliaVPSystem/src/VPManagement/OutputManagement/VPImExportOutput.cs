using System;
using System.Collections.ObjectModel;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.VPSystem.VPManagement.OutputManagement
{
    /// <summary>
    /// Import or export message with optional nested sub-messages; each setter raises a property
    /// change.
    /// </summary>
    public class VPImExportOutput : VPObject
    {
        /// <summary>
        /// Values are treated as exclusive: a combined Error|Warning value matches neither case and
        /// sets no flag.
        /// </summary>
        public enum EVPImExportOutputFlag
        {
            /// <summary>
            /// Default value.
            /// </summary>
            None = 0,

            /// <summary>
            /// Error flag.
            /// </summary>
            Error = 1,

            /// <summary>
            /// Warning flag.
            /// </summary>
            Warning = 2
        }

        private bool _isError;

        private string _message;

        private bool _isWarning;

        private string _messageDetail;

        private int _index;

        /// <summary>
        /// Gets or sets the object message text
        /// </summary>
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
                this.RaisePropertyChanged<VPImExportOutput, string>(p => p.Message);
            }
        }

        /// <summary>
        /// Gets or sets the object message detail text
        /// </summary>
        public string MessageDetail
        {
            get
            {
                return _messageDetail;
            }
            set
            {
                _messageDetail = value;
                this.RaisePropertyChanged<VPImExportOutput, string>(p => p.MessageDetail);
            }
        }

        /// <summary>
        /// Gets or sets whether this is an error
        /// </summary>
        public bool IsError
        {
            get
            {
                return _isError;
            }
            set
            {
                _isError = value;
                this.RaisePropertyChanged<VPImExportOutput, bool>(p => p.IsError);
            }
        }

        /// <summary>
        /// Gets or sets whether this is an warning
        /// </summary>
        public bool IsWarning
        {
            get
            {
                return _isWarning;
            }
            set
            {
                _isWarning = value;
                this.RaisePropertyChanged<VPImExportOutput, bool>(p => p.IsWarning);
            }
        }

        /// <summary>
        /// Gets or sets the faultmessage index for an object (equal to the AddressNumber).
        /// </summary>
        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
                this.RaisePropertyChanged<VPImExportOutput, int>(p => p.Index);
            }
        }

        /// <summary>
        /// Gets or sets the submessages collection
        /// </summary>
        public ObservableCollection<VPImExportOutput> SubMessages { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPImExportOutput" /> class.
        /// </summary>
        public VPImExportOutput()
        {
            SubMessages = new ObservableCollection<VPImExportOutput>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPImExportOutput" /> class.
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="messageDetail">Detailed error message</param>
        /// <param name="flags">Error flag</param>
        public VPImExportOutput(string message, string messageDetail, EVPImExportOutputFlag flags)
        {
            // Index defaults to 0.
            Initialize(message, messageDetail, flags, 0);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPImExportOutput" /> class.
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="messageDetail">Detailed error message</param>
        /// <param name="flags">Error flag</param>
        /// <param name="index">Message index</param>
        public VPImExportOutput(string message, string messageDetail, EVPImExportOutputFlag flags, int index)
        {
            Initialize(message, messageDetail, flags, index);
        }

        /// <summary>
        /// Used by constructor to initialize all members
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="messageDetail">Detailed error message</param>
        /// <param name="flags">Error flag</param>
        /// <param name="index">Message index</param>
        private void Initialize(string message, string messageDetail, EVPImExportOutputFlag flags, int index)
        {
            // The collection is created here because the parameterised constructors do not run the
            // parameterless one.
            SubMessages = new ObservableCollection<VPImExportOutput>();
            Message = message;
            MessageDetail = messageDetail;
            Index = index;
            // None leaves both IsError and IsWarning false.
            switch (flags)
            {
                case EVPImExportOutputFlag.Error:
                    IsError = true;
                    break;
                case EVPImExportOutputFlag.Warning:
                    IsWarning = true;
                    break;
            }
        }
    }
}
