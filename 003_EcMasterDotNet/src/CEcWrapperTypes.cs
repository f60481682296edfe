using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace EcMasterDotNet
{
    /// <summary>
    /// Conversions between the public managed types and the SDN_* structures that the native
    /// library reads and writes. A managed type DN_X or X pairs with SDN_X; fields are copied by
    /// name, nested structures and their arrays are converted the same way, and every other value
    /// (numbers, enums, strings, byte arrays, pointers) passes through as it is.
    /// </summary>
    internal static class CEcWrapperTypes
    {
        /// <summary>
        /// Tells ecGetNotificationData what a notification's parameter block carries.
        /// </summary>
        internal enum NotificationDataType : uint
        {
            /// <summary>
            /// The descriptor or value of the notification.
            /// </summary>
            Default = 0,
            /// <summary>
            /// A mailbox transfer, read with ecParseMbxTransferData.
            /// </summary>
            MbxTfer = 1
        }

        /// <summary>
        /// Native data of the notifications that carry some; uint stands for a single 32-bit value.
        /// </summary>
        private static readonly Dictionary<DN_NotifyCode, Type> s_NotificationData = new Dictionary<DN_NotifyCode, Type>
        {
            { DN_NotifyCode.STATECHANGED, typeof(SDN_EC_T_STATECHANGE) },
            { DN_NotifyCode.SB_STATUS, typeof(SDN_EC_T_SB_STATUS_NTFY_DESC) },
            { DN_NotifyCode.SLAVE_PRESENCE, typeof(SDN_EC_T_SLAVE_PRESENCE_NTFY_DESC) },
            { DN_NotifyCode.SLAVE_UNEXPECTED_STATE, typeof(SDN_EC_T_SLAVE_UNEXPECTED_STATE_DESC) },
            { DN_NotifyCode.EC_E_NOTIFY_BUSMISMATCH, typeof(SDN_EC_T_SB_MISMATCH_DESC) },
            { DN_NotifyCode.EC_E_NOTIFY_TOPOLOGY_CHANGE_DONE, typeof(uint) },
            { DN_NotifyCode.EC_E_NOTIFY_ECAT_DEVICE_ERROR, typeof(uint) },
        };

        public static NotificationDataType GetNotificationDataType(DN_NotifyCode code)
        {
            return code == DN_NotifyCode.EC_E_NOTIFY_MBOXRCV ? NotificationDataType.MbxTfer : NotificationDataType.Default;
        }

        /// <summary>
        /// Managed data of a notification, or null when the code carries none.
        /// </summary>
        public static object ConvNotificationData(DN_NotifyCode code, IntPtr pData)
        {
            Type tData;
            if (pData == IntPtr.Zero)
                return null;
            if (code == DN_NotifyCode.EC_E_NOTIFY_MBOXRCV)
                return ConvMbxTfer(pData);
            if (!s_NotificationData.TryGetValue(code, out tData))
                return null;
            if (tData == typeof(uint))
                return (uint)Marshal.ReadInt32(pData);
            return Conv(Marshal.PtrToStructure(pData, tData));
        }

        public static object ConvRasNotificationData(DN_RasNotifyCode code, IntPtr pData)
        {
            if (pData == IntPtr.Zero || code != DN_RasNotifyCode.CONNECTION)
                return null;
            return Conv(Marshal.PtrToStructure(pData, typeof(SDN_ATEMRAS_T_CONNOTIFYDESC)));
        }

        private static DN_EC_T_MBOXRCV ConvMbxTfer(IntPtr pMbxTfer)
        {
            SDN_EC_T_MBXTFER oTfer = new SDN_EC_T_MBXTFER();
            IntPtr pData = IntPtr.Zero;
            CEcWrapper.ecParseMbxTransferData(pMbxTfer, ref oTfer, ref pData);
            DN_EC_T_MBOXRCV oRes = new DN_EC_T_MBOXRCV();
            oRes.eMbxTferType = oTfer.eMbxTferType;
            Type tData = null;
            if (oTfer.eMbxTferType == DN_EC_T_MBXTFER_TYPE.eMbxTferType_COE_EMERGENCY)
                tData = typeof(SDN_EC_T_COE_EMERGENCY);
            else if (oTfer.eMbxTferType == DN_EC_T_MBXTFER_TYPE.eMbxTferType_FOE_UPLOAD || oTfer.eMbxTferType == DN_EC_T_MBXTFER_TYPE.eMbxTferType_FOE_DOWNLOAD)
                tData = typeof(SDN_EC_T_MBX_DATA_FOE);
            if (tData != null && pData != IntPtr.Zero)
                oRes.MbxData = Conv(Marshal.PtrToStructure(pData, tData));
            return oRes;
        }

        /// <summary>
        /// An empty native structure for a master object dictionary index, or null for an index
        /// without one.
        /// </summary>
        public static object ConvMasterOdData(UInt16 wObIndex)
        {
            switch (wObIndex & 0xF000)
            {
                case 0x3000: return new SDN_EC_T_OBJ3XXX();
                case 0x8000: return new SDN_EC_T_OBJ8XXX();
                case 0x9000: return new SDN_EC_T_OBJ9XXX();
            }
            switch (wObIndex)
            {
                case 0x2002: return new SDN_EC_T_OBJ2002();
                case 0x2020: return new SDN_EC_T_OBJ2020();
                case 0x2200: return new SDN_EC_T_OBJ2200();
                case 0xF000: return new SDN_EC_T_OBJF000();
            }
            return null;
        }

        public static ECError ConvResAsError(UInt32 dwRes)
        {
            return (ECError)dwRes;
        }

        /// <summary>
        /// A native return value in managed form.
        /// </summary>
        public static object ConvRes(object oRes)
        {
            return Conv(oRes);
        }

        /// <summary>
        /// The counterpart of a managed or native structure (or array of them), with every field
        /// that both have; any other value is returned as it is. A native structure with a dwSize
        /// field left 0 gets its marshalled size there.
        /// </summary>
        public static object Conv(object oSrc)
        {
            if (oSrc == null)
                return null;
            Type tSrc = oSrc.GetType();
            Array aSrc = oSrc as Array;
            Type tDst = Counterpart(aSrc != null ? tSrc.GetElementType() : tSrc);
            if (tDst == null)
                return oSrc;
            if (aSrc != null)
            {
                Array aDst = Array.CreateInstance(tDst, aSrc.Length);
                for (int i = 0; i < aSrc.Length; i++)
                    aDst.SetValue(Conv(aSrc.GetValue(i)), i);
                return aDst;
            }
            object oDst = Activator.CreateInstance(tDst);
            foreach (FieldInfo fSrc in tSrc.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                FieldInfo fDst = tDst.GetField(fSrc.Name, BindingFlags.Public | BindingFlags.Instance);
                if (fDst != null)
                    fDst.SetValue(oDst, ConvValue(fSrc.GetValue(oSrc), fDst.FieldType));
            }
            FieldInfo fSize = tDst.GetField("dwSize");
            if (tDst.IsValueType && fSize != null && (uint)fSize.GetValue(oDst) == 0)
                fSize.SetValue(oDst, (uint)Marshal.SizeOf(tDst));
            return oDst;
        }

        private static object ConvValue(object oValue, Type tDst)
        {
            if (oValue == null || oValue.GetType() == tDst)
                return oValue;
            if (tDst.IsEnum)
                return Enum.ToObject(tDst, Convert.ChangeType(oValue, Enum.GetUnderlyingType(tDst)));
            if (tDst.IsPrimitive)
                return Convert.ChangeType(oValue, tDst);
            return Conv(oValue);
        }

        /// <summary>
        /// SDN_X for a managed DN_X or X, and DN_X (else X) for a native SDN_X; null for any type
        /// outside this namespace, enums and delegates.
        /// </summary>
        private static Type Counterpart(Type t)
        {
            if (t.Namespace != typeof(CEcWrapperTypes).Namespace || t.IsEnum || typeof(Delegate).IsAssignableFrom(t))
                return null;
            string prefix = t.Namespace + ".";
            if (t.Name.StartsWith("SDN_"))
            {
                string name = t.Name.Substring(4);
                return t.Assembly.GetType(prefix + "DN_" + name) ?? t.Assembly.GetType(prefix + name);
            }
            return t.Assembly.GetType(prefix + "SDN_" + (t.Name.StartsWith("DN_") ? t.Name.Substring(3) : t.Name));
        }
    }
}
