/*
 * Reads and decodes the diagnosis message history of either an EtherCAT master device or a single
 * slave, and changes its display and acknowledge settings. Read chooses the source from the
 * runtime type of Parent and fetches the raw message list through the master unit.
 * ReadDiagnosisMessages decodes the header settings and every message into an Entry, then sorts
 * the entries by timestamp. Each text ID becomes a format string whose printf-style placeholders
 * are turned into .NET composite-format slots and filled with the decoded parameters. The static
 * Write needs no instance and changes settings by SDO access to object 0x10F3 at a station
 * address.
 */
using System;
using System.Collections.Generic;
using System.Text;
using EcResources;
using EcMasterDotNet;
using EcEniEngine;
using Logger = EcResources.Logger;


namespace EcCore
{
    //!
    /*!
    This Class provides access to the diagnosis history (msg list) of one device or slave. 
    */
    public class EcSlaveDiagHistory
    {
        #region Public structs/enums

        /// <summary>
        /// One decoded message; MsgId is the position of the message in the raw list, starting at
        /// 6, not a sequential counter.
        /// </summary>
        public class Entry
        {
            //--- Properties ---
            internal EcSlaveDiagHistory Parent { get; set; }

            /// <summary>
            /// Gets the id.
            /// </summary>
            public uint MsgId { get; set; }
            public uint DiagCode { get; set; }
            /// <summary>
            /// Mapped from the low flag bits of the message: 0 gives EInfo, 1 gives EWarning, 2
            /// gives EError; higher values are dropped before an Entry is built.
            /// </summary>
            public EType Type { get; set; }
            public bool Acknowledged { get; set; }
            /// <summary>
            /// Raw 64-bit timestamp from the message, used unconverted as the sort key.
            /// </summary>
            public UInt64 Time { get; set; }
            public string Message { get; set; }
        }
        public enum EType
        {
            EInfo,
            EWarning, 
            EError
        }

        /// <summary>
        /// Actions for the static Write; ENone and any unhandled value make Write return false.
        /// </summary>
        public enum ETask
        {
            ENone,
            EEnableInfoMessages,
            EEnableWarningMessages,
            EEnableErrorMessages,
            EEnableEmergencyMessages,
            EEnableAcknowledgeMode,
            EClearAllMessages,
            EAcknowledgeAllMessages
        }
        #endregion

        #region Properties

        /// <summary>
        /// Either an EcDevice or an EcSlave; Read returns false for any other type.
        /// </summary>
        internal object Parent { get; private set; }
        //--- State Description ---
        public Boolean ShowInfoMessages { get; set; }
        /// <summary>
        /// The info, warning and error show flags are true when their bits are clear, because those
        /// bits are active low.
        /// </summary>
        public Boolean ShowWarningMessages { get; set; }
        public Boolean ShowErrorMessages { get; set; }
        public Boolean ShowEmergencyMessages { get; set; }

        public Boolean AcknowledgeMode { get; set; }
        /// <summary>
        /// Taken from bit 5 of the flag word; it is only reported and never affects decoding.
        /// </summary>
        public Boolean BufferOverrun { get; set; }
        /// <summary>
        /// Raw position of the newest acknowledged message, also used to compute
        /// Entry.Acknowledged.
        /// </summary>
        public uint NewestAckMessage { get; set; }

        public uint MaximumMessages { get; set; }

        public List<Entry> Entries
        {
            get;
            private set;
        }

        #endregion

        #region Constructor
        private EcSlaveDiagHistory(object parent)
        {
            Parent = parent;
            Entries = new List<Entry>();
        }

        public static EcSlaveDiagHistory Create(object parent)
        {
            if (Logger.InternalError.AssertArgument(parent != null, "EcSlaveHistory: parent is null!")) return null;

            return new EcSlaveDiagHistory(parent);
        }

        #endregion

        #region Public method(s)

        /// <summary>
        /// A device parent reads the master's own list, while a slave parent reads that slave's
        /// list through its device.
        /// </summary>
        public bool Read()
        {
	        EcDevice device = Parent as EcDevice;
	        if (device != null && ReadDiagnosisMessages(device, null))
                return true;
        	
            EcSlave slave = Parent as EcSlave;
            if (slave != null && ReadDiagnosisMessages(slave.Device, slave))
                return true;

	        return false;
        }

        /// <summary>
        /// Returns false when the list is missing or has fewer than 6 elements; element 0 and
        /// element 4 are not read, and elements 6 onward hold messages.
        /// </summary>
        bool ReadDiagnosisMessages(EcDevice device, EcSlave slave)
        {
            // Clearing happens before any check, so a failed read leaves Entries empty instead of
            // stale.
            Entries.Clear();

            List<byte[]> diag = slave != null 
                ? device.MasterUnit.ReadDiagnosisMessagesFromSlave(slave.Address) 
                : device.MasterUnit.ReadDiagnosisMessages();
            if (diag == null || diag.Count < 6)
                return false;

	        // Max. number of messages
            byte maxMessages = diag[1] != null ? diag[1][0] : (byte)0;
        	
	        // Number of messages
            byte newMessages = diag[2] != null ? diag[2][0] : (byte)0;
        	
	        // Newest acknowledged message
            byte ackMessage = diag[3] != null ? diag[3][0] : (byte)0;
        	
	        // Acknowledge mode flags
            ushort ackFlags = diag[5] != null ? EcByteArrayReader.ReadUshort(diag[5]) : (ushort)0;


	        // Bit 0 is active high and bits 1 to 3 are active low; for example, flags 0x0013 give
	        // info hidden, warning and error shown, emergency shown and acknowledge mode on.
	        ShowInfoMessages = EcByteArrayReader.ReadBits(ackFlags, 1, 1) == 0;
            ShowWarningMessages = EcByteArrayReader.ReadBits(ackFlags, 2, 2) == 0;
            ShowErrorMessages = EcByteArrayReader.ReadBits(ackFlags, 3, 3) == 0;
            ShowEmergencyMessages = EcByteArrayReader.ReadBits(ackFlags, 0, 0) == 1;
            AcknowledgeMode = EcByteArrayReader.ReadBits(ackFlags, 4, 4) == 1;
            BufferOverrun = EcByteArrayReader.ReadBits(ackFlags, 5, 5) == 1;
            NewestAckMessage = ackMessage;
            MaximumMessages = maxMessages;

	        // The maxMessages bound never stops the loop early, because the break below ends it
	        // once the list is exhausted, so every present element is visited.
	        for (int iMsg = 6; iMsg < Math.Max(diag.Count, maxMessages); iMsg++)
	        {
                if (diag.Count <= iMsg)
                    break;

		        if (diag[iMsg] == null)
			        continue;

                EcByteArrayReader mailboxData = new EcByteArrayReader(diag[iMsg]);

		        // Diagnosis code
                uint diagCode = mailboxData.ReadUint();

		        // Flags
                ushort flags = mailboxData.ReadUshort();
                // Bits 0 to 3 of the message flags give the message type.
                uint msgType = EcByteArrayReader.ReadBits(flags, 0, 3);
		        if (msgType > 2)
			        continue;

		        // Text ID
                ushort textId = mailboxData.ReadUshort();

		        // Timestamp
                UInt64 time = mailboxData.ReadUint64();

		        // Messages with text ID 0 are skipped after their header has been read.
		        if (textId == 0)
			        continue;

		        // Message parameters
		        List<object> texts = new List<object>();
                // The parameter list ends with a zero descriptor word, and each descriptor is
                // followed directly by its value.
                while ((flags = mailboxData.ReadUshort()) != 0)
				{
					// Data type
			        uint paramType = EcByteArrayReader.ReadBits(flags, 0, 11);
			        // Bits 12 to 15 select the encoding; bits 0 to 11 give either a base data type
			        // or a byte length.
			        uint valueType = EcByteArrayReader.ReadBits(flags, 12, 15);

			        // A paramType that matches none of the cases adds no value and reads no bytes.
			        if (valueType == 0) // Value types
			        {
				        switch ((EDiagMsgData)paramType)
				        {
				        case EDiagMsgData.EBit:
                            texts.Add(mailboxData.ReadBool());
					        break;
				        case EDiagMsgData.ESint8:
                            texts.Add(mailboxData.ReadSbyte());
					        break;
				        case EDiagMsgData.ESint16:
                            texts.Add(mailboxData.ReadShort());
					        break;
				        case EDiagMsgData.ESint32:
                            texts.Add(mailboxData.ReadInt());
					        break;
				        case EDiagMsgData.EUsint8:
                            texts.Add(mailboxData.ReadByte());
					        break;
				        case EDiagMsgData.EUsint16:
                            texts.Add(mailboxData.ReadUshort());
					        break;
				        case EDiagMsgData.EUsint32:
                            texts.Add(mailboxData.ReadUint());
					        break;
				        }
			        }
			        else if (valueType == 1) // Hex-dump
			        {
                        // Here paramType is a byte count; for example, descriptor 0x1004 reads 4
                        // bytes and formats them as a hex string.
                        byte[] b = mailboxData.ReadByteArray((int)paramType);
                        texts.Add(EcTypeConverter.ConvertByteArrayToString(b));
			        }
			        else if (valueType == 2) // Cstr
			        {
                        byte[] text = mailboxData.ReadByteArray((int)paramType);
                        var stringConverter = new ASCIIEncoding();
                        texts.Add(stringConverter.GetString(text));
			        }
			        else if (valueType == 3) // Wstr
			        {
                        byte[] text = mailboxData.ReadByteArray((int)paramType);
                        var stringConverter = new UnicodeEncoding();
                        texts.Add(stringConverter.GetString(text));
			        }
			        else if (valueType == 4) // Referenced Text ID
			        {
                        // A referenced text is expanded through the same lookup as the message
                        // text, including its hex ID prefix.
                        ushort refTextId = mailboxData.ReadUshort();
                        texts.Add(LoadTextId(device, slave, refTextId));
			        }
		        }

                // Check if acknowledged
                bool isAcknowledged = false;
		        // The list works as a ring, so acknowledgement depends on where the newest message
		        // lies relative to the newest acknowledged one.
		        if (AcknowledgeMode)
		        {
			        // No wrap: with ack 8 and newest 10, positions 6 to 8 and 11 onward are
			        // acknowledged and 9 and 10 are not.
			        if (ackMessage <= newMessages)
			        {
                        isAcknowledged = (iMsg <= ackMessage) || (iMsg > newMessages);
			        }
			        else
			        {
                        // Wrapped: with ack 12 and newest 8, only positions 9 to 11 count as
                        // acknowledged.
                        isAcknowledged = (iMsg > newMessages) && (iMsg < ackMessage);
			        }
		        }

		        // Only string arguments go through translation; numeric values keep their type so
		        // the format specifiers still apply.
		        if (EcResources.EcTextManager.Instance.IsLoaded && texts.Count > 0)
		        {
			        List<object> newTexts = new List<object>();

			        foreach (object msg in texts)
			        {
                        string s = msg as string;
                        if(s == null)
                        {
                            newTexts.Add(msg);
                        }
                        else
                        {
                            EcResources.EcTextManager.Instance.TranslateArgument(ref s);
                            newTexts.Add(s);
                        }
			        }
			        texts = newTexts;
		        }

		        // The format string comes with its ID prefix; its {n} slots must be matched by the
		        // collected parameters in String.Format.
		        string msgFormat = LoadTextId(device, slave, textId);

		        Entry entry = new Entry
		        {
                    MsgId = (uint)iMsg,
                    DiagCode = diagCode,
			        Type = msgType == 0 ? EType.EInfo : (msgType == 1 ? EType.EWarning : EType.EError),
			        Acknowledged = isAcknowledged,
			        Time = time,
			        Message = (texts.Count > 0) ? String.Format(msgFormat, texts.ToArray()) : msgFormat,
		        };
		        Entries.Add(entry);
	        }

	        // Sorted ascending by timestamp, so the oldest message comes first.
	        Entries.Sort(EntryComparison);
            return true;
        }

        static int EntryComparison(Entry elem1, Entry elem2)
        {
            return elem1.Time.CompareTo(elem2.Time);
        }

        /// <summary>
        /// Falls back to "TextId(n)" when no text is found; for example, ID 18 gives "(0x0012)
        /// TextId(18)".
        /// </summary>
        static string LoadTextId(EcDevice device, EcSlave slave, uint textId)
        {
            string msgFormat = String.Format("TextId({0})", textId);
	        // A slave looks its texts up in its ENI CoE diagnosis message table, and a device asks
	        // the master unit.
	        if (slave != null)
	        {
		        if (slave.EniSlave != null 
                    && slave.EniSlave != null 
                    && slave.EniSlave.CoeData.DiagMessages.ContainsKey(textId))
			        msgFormat = slave.EniSlave.CoeData.DiagMessages[textId];
	        }
	        else if (device != null)
	        {
		        msgFormat = device.MasterUnit.GetErrorText(textId);
	        }

            //usually the text does not contain a c++ format variable
            return String.Format("(0x{0:X4}) {1}", textId, ConvertWin32FormatString(msgFormat));
        }

	    /// <summary>
	    /// Turns printf-style placeholders into numbered composite-format slots; for example, "Val
	    /// %d is %X" becomes "Val {0} is {1:X}".
	    /// </summary>
	    static string ConvertWin32FormatString(string win32FormatStr)
	    {
            string formatStr = "";
	        int count = 0;
            bool isFirstPart = true;
            // The piece before the first '%' is copied verbatim, and each later piece followed a
            // '%'.
            foreach (string part in win32FormatStr.Split('%'))
	        {
                bool afterPercent = !isFirstPart;
                isFirstPart = false;
                // Empty pieces from "%%" or a trailing '%' are dropped, so no percent sign reaches
                // the output.
                if (part.Length <= 0)
		        {
			        continue;
		        }

                // Only the single character after '%' is checked, so a piece such as "lu" is
                // copied as plain text with its '%' removed.
                if (afterPercent && (part[0] == 'c'
                   || part[0] == 'd' || part[0] == 'u'
                   || part[0] == 's'
                   || part[0] == 'x' || part[0] == 'X'))
                {
                    string replaceWith = "";
			        //hex with capital letters
			        if (part[0] == 'x')
				        replaceWith = ":x";
                    else if (part[0] == 'X')
				        replaceWith = ":X";

			        // Slots are numbered in order of appearance, matching the order in which
			        // parameters were decoded.
			        formatStr += "{" + count++ + replaceWith + "}";
                    formatStr += part.Substring(1);
                    continue;
		        }
                formatStr += part;
	        }
	        return formatStr;
	    }
        #endregion

        #region Static methods

        // Input values active low

        /// <summary>
        /// Write status and / or state of EtherCAT master
        /// </summary>
        /// <param name="device"></param>
        /// <param name="slaveStationAddr"></param>
        /// <param name="task">To do</param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Boolean Write(EcDevice device, UInt16 slaveStationAddr, ETask task, Boolean value)
        {
            if (Logger.InternalError.AssertArgument(device != null, "Write: device is null!")) return false;

            // Clearing writes a single zero byte to subindex 3.
            if (task == ETask.EClearAllMessages)
	        {
                byte[] dataByte = new byte[1];
                return device.MasterUnit.SdoDownload(slaveStationAddr, 0x10f3, 3, false, dataByte);
	        }
            else if (task == ETask.EAcknowledgeAllMessages)
	        {
                // Acknowledging everything copies the newest message position from subindex 2 into
                // subindex 3.
                byte[] ackMsg = device.MasterUnit.SdoUploadByAddress(slaveStationAddr, 0x10f3, 2, 1, false);
		        if (ackMsg == null)
			        return false;
                return device.MasterUnit.SdoDownload(slaveStationAddr, 0x10f3, 3, false, ackMsg);
	        }

            // The remaining tasks read, modify and write back the 2-byte flag word in subindex 5,
            // using the bit positions Read decodes.
            byte[] flags = device.MasterUnit.SdoUploadByAddress(slaveStationAddr, 0x10f3, 5, 2, false);
            if (flags == null)
                return false;

	        switch (task)
	        {
	        case ETask.EEnableInfoMessages:
                // Inverted because the show bits for info, warning and error are active low.
                flags = EcByteArrayReader.WriteBit(flags, 1, !value);
		        break;
	        case ETask.EEnableWarningMessages:
                flags = EcByteArrayReader.WriteBit(flags, 2, !value);
		        break;
	        case ETask.EEnableErrorMessages:
                flags = EcByteArrayReader.WriteBit(flags, 3, !value);
		        break;
	        case ETask.EEnableEmergencyMessages:
                // Emergency and acknowledge mode bits are active high, so the value is written
                // unchanged.
                flags = EcByteArrayReader.WriteBit(flags, 0, value);
		        break;
	        case ETask.EEnableAcknowledgeMode:
                flags = EcByteArrayReader.WriteBit(flags, 4, value);
		        break;
            // ENone gets here and fails without writing anything.
            default:
                return false;
	        }

            return device.MasterUnit.SdoDownload(slaveStationAddr, 0x10f3, 5, false, flags);
        }

        #endregion

    }
}
