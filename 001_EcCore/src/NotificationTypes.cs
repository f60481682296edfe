/*
 * Carries notification data: event args with a code, a payload and messages, an immutable
 * parameter set for replacing a slave, and a code/data pair.
 */
using EcEniEngine;
using System;

namespace EcCore
{
    public class GenericNotificationEventArgs : EventArgs
    {
        public NotificationCode Code { get; set; }
        public object Data { get; set; }
        public string[] Msgs { get; set; }
    }

    /// <summary>
    /// All three values are fixed by the constructor and have no setters.
    /// </summary>
    public class VPReplaceSlaveParameter
    {
        public EcSlave OriginalSlave
        {
            get;
        }
        public EcSlave NewSlave
        {
            get;
        }
        public uint OriginalSlaveId
        {
            get;
        }

        public VPReplaceSlaveParameter(EcSlave originalSlave, EcSlave newSlave, uint originalSlaveId)
        {
            OriginalSlave = originalSlave;
            NewSlave = newSlave;
            OriginalSlaveId = originalSlaveId;
        }
    }

    public class NotificationElem
    {
        public NotificationCode Code;
        public object Data;

        /// <summary>
        /// Shows only the code name, not the data.
        /// </summary>
        public override string ToString()
        {
            return Code.ToString();
        }
    }
}
