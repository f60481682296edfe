using System.Collections.Generic;
using System.Linq;
using EcEniEngine;

namespace EcCore
{
    public class EcSlaveCfgInitCmd : EcListHelper.IItem
    {
        /// <summary>
        /// Define the transition in which the command will be called
        /// </summary>
        public enum ETransition
        {
            /// <summary>
            /// Zero marks an unknown transition; GetName and Parse keep every other member paired
            /// with its two-letter code, so a new member needs a case in both.
            /// </summary>
            EUndef = 0,
            /// <summary> Between _I_NIT and _P_REOP state </summary>
            EIp,
            /// <summary> Between _P_REOP and _S_AFEOP state </summary>
            EPs,
            /// <summary> Between _P_REOP and _I_NIT state </summary>
            EPi,
            /// <summary> Between _S_AFEOP and _P_REOP state </summary>
            ESp,
            /// <summary> Between _S_AFEOP and _O_P state </summary>
            ESo,
            /// <summary> Between _S_AFEOP and _I_NIT state </summary>
            ESi,
            /// <summary> Between _O_P and _S_AFEOP </summary>
            EOs,
            /// <summary> Between _O_P and _P_REOP </summary>
            EOp,
            /// <summary> Between _O_P and _I_NIT </summary>
            EOi,
            /// <summary> Between _I_NIT and _B_OOT </summary>
            EIb,
            /// <summary> Between _B_OOT and _I_NIT </summary>
            EBi,
            /// <summary> Between _I_NIT and _INIT</summary>
            EIi,
            /// <summary> Between _P_REOP and _P_REOP, this command is often call in order to perform sdo download after starting EtherCAT master</summary>
            EPp,
            /// <summary> Between _S_AFEOP and _S_AFEOP</summary>
            ESs,
        }

        public class ETransitionHelper
        {
            public static string GetName(ETransition input)
            {
                switch (input)
                {
                    case ETransition.EIp:
                        return "IP";
                    case ETransition.EPs:
                        return "PS";
                    case ETransition.EPi:
                        return "PI";
                    case ETransition.ESp:
                        return "SP";
                    case ETransition.ESo:
                        return "SO";
                    case ETransition.ESi:
                        return "SI";
                    case ETransition.EOs:
                        return "OS";
                    case ETransition.EOp:
                        return "OP";
                    case ETransition.EOi:
                        return "OI";
                    case ETransition.EIb:
                        return "IB";
                    case ETransition.EBi:
                        return "BI";
                    case ETransition.EIi:
                        return "II";
                    case ETransition.EPp:
                        return "PP";
                    case ETransition.ESs:
                        return "SS";
                    default:
                        // Any value without a code, including EUndef or an out-of-range cast, is
                        // shown as "??"; Parse does not map "??" back, so it yields EUndef.
                        return "??";
                }
            }

            public static ETransition Parse(string value)
            {
                // Matching is exact and case-sensitive: "ip", padded text or null all return
                // EUndef.
                switch (value)
                {
                    case "IP":
                        return ETransition.EIp;
                    case "PS":
                        return ETransition.EPs;
                    case "PI":
                        return ETransition.EPi;
                    case "SP":
                        return ETransition.ESp;
                    case "SO":
                        return ETransition.ESo;
                    case "SI":
                        return ETransition.ESi;
                    case "OS":
                        return ETransition.EOs;
                    case "OP":
                        return ETransition.EOp;
                    case "OI":
                        return ETransition.EOi;
                    case "IB":
                        return ETransition.EIb;
                    case "BI":
                        return ETransition.EBi;
                    case "II":
                        return ETransition.EIi;
                    case "PP":
                        return ETransition.EPp;
                    case "SS":
                        return ETransition.ESs;
                    default:
                        // EUndef is the only result for unknown input, so callers must check for
                        // it rather than expect an exception.
                        return ETransition.EUndef;
                }
            }
        }
        /// <summary>
        /// Define the mailbox protocol for this command
        /// </summary>
        public enum EType
        {
            ECoe = 0,
            EAoe = 1,
            EFoe = 2,
            EEoe = 3,
        };

        public List<ETransition> Transition { get; set; }
        public byte[] Data { get; set; }
        public string Comment { get; set; }

        public EcSlaveCfgInitCmd()
        {
            // Starts with an empty list so formatting works before any transition is added, though
            // the setter can still replace it with null.
            Transition = new List<ETransition>();
        }

        /// <summary>
        /// The base class produces no name, so ToString shows only the comment unless a derived
        /// class overrides this.
        /// </summary>
        public virtual string GenerateName()
        {
            return "";
        }

        public static string TransitionToStr(List<ETransition> transition)
        {
            // Concatenates the two-letter codes with no separator, e.g. [EIp, EPs] gives "IPPS";
            // an empty list gives "" and a null list gives null.
            return transition == null ? null : transition.Aggregate("", (current, trans) => current + ETransitionHelper.GetName(trans));
        }

        public virtual string ToListItem()
        {
            // Fields are joined with ':' in the order transition, data, comment, e.g.
            // "IPPS:<data>:" when no comment is set.
            return ""
                + TransitionToStr(Transition)
                + ":" + EcTypeConverter.ConvertByteArrayToString(Data)
                + ":" + (string.IsNullOrEmpty(Comment) ? "" : Comment)
                ;
        }

        public virtual int ToHashItem()
        {
            // Hash uses the same parts as ToListItem but without the ':' separators, so different
            // splits of the same characters (e.g. a comment moved into data text) give equal
            // hashes; a null or empty Comment hashes the same.
            return ("" + TransitionToStr(Transition) + EcTypeConverter.ConvertByteArrayToString(Data) + (string.IsNullOrEmpty(Comment) ? "" : Comment)).GetHashCode();
        }

        /// <summary>
        /// Format the display of this command
        /// </summary>
        /// <returns> String describing the command</returns>
        public override string ToString()
        {
            string genName = GenerateName();

            // With no generated name the display falls back to the comment alone, which may be
            // null or empty; a comment is appended after ": " only when present.
            return !string.IsNullOrEmpty(genName)
                ? (string.IsNullOrEmpty(Comment) ? genName : genName + ": " + Comment)
                : Comment;
        }       
    }
}
