/*
 * Models one slave init command as a list of state transitions, a data byte array and an optional
 * comment, and renders it for list display and hashing through EcListHelper.IItem.
 * ETransitionHelper maps each ETransition to and from a two-letter code, and TransitionToStr joins
 * those codes for the whole Transition list. ToListItem and ToHashItem are virtual, so a derived
 * command can change the display text or add fields to the hash.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EcEniEngine
{
    public class EcEniSlaveInitCmd : EcListHelper.IItem
    {
        #region public enumerations
        /// <summary>
        /// This enumeration lists communication types.
        /// </summary>
        public enum EType
        {
            ECoe,
            EAoe,
            EFoe,
            EEoe
        };


        /// <summary>
        /// Defines the state transitions
        /// </summary>
        public enum ETransition
        {
            /// <summary>
            /// EUndef comes first, so default(ETransition) is EUndef, and it is also what Parse
            /// returns for text it does not know.
            /// </summary>
            EUndef,
            EIp,
            EPs,
            EPi,
            ESp,
            ESo,
            ESi,
            EOs,
            EOp,
            EOi,
            EIb,
            EBi,
            EIi,
            EPp,
            ESs
        };

        /// <summary>
        /// This class implements string conversion methods for the ETransition enumeration.
        /// </summary>
        public class ETransitionHelper
        {
            /// <summary>
            /// Gets the name representation by providing the ETransition enumeration value.
            /// </summary>
            /// <param name="input">ETransition enumeration value</param>
            /// <returns>Transition name</returns>
            public static String GetName(ETransition input)
            {
                // Every named transition maps to its own two-letter code; EUndef and any
                // out-of-range cast value fall to the default branch and give "??".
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
                        return "??";
                }
            }

            /// <summary>
            /// Parses the string representation and returns with the ETransition enumeration value.
            /// </summary>
            /// <param name="value">String representation of the ETransition enumeration value</param>
            /// <returns>ETransition state</returns>
            public static ETransition Parse(String value)
            {
                // Matching is exact and case-sensitive, so "ip", " IP", "??" and null all reach
                // the default branch; this makes Parse(GetName(x)) give back x for every named
                // value, including EUndef.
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
                        return ETransition.EUndef;
                }
            }
        }
        #endregion

        #region public fields
        /// <summary>
        /// The constructor sets a non-null list, but this setter can replace it with null, which
        /// TransitionToStr allows for.
        /// </summary>
        public List<ETransition> Transition { get; set; }
        public Byte[] Data { get; set; }
        public String Comment { get; set; }
        #endregion

        public EcEniSlaveInitCmd()
        {
            // The list is created here so callers can Add transitions to a new instance without
            // assigning one first.
            Transition = new List<ETransition>();
        }

        #region public methods

        /// <summary>
        /// This method converts the transition list into string
        /// </summary>
        /// <param name="transition">Lis to convert</param>
        /// <returns>Transition as string</returns>
        public static String TransitionToStr(List<ETransition> transition)
        {
            // Null gives null rather than an empty string; when concatenated in ToListItem or
            // ToHashItem, the null adds no text.
            if (transition == null)
                return null;
            // Codes are joined in list order with no separator, for example [EIp, EPs] becomes
            // "IPPS" and an empty list becomes "".
            return transition.Aggregate("", (current, trans) => current + EcEniSlaveInitCmd.ETransitionHelper.GetName(trans));
        }

        #endregion

        #region IItem implementation
        public virtual String ToListItem()
        {
            // Builds "transitions:data:comment", for example [ESp] with comment "init" gives "SP:"
            // + the converted data + ":init"; a null or empty comment leaves the text ending in
            // ":".
            return ("" +
                   TransitionToStr(Transition) + ":" +
                   EcTypeConverter.ConvertByteArrayToString(Data) + ":"+
                   (String.IsNullOrEmpty(Comment) ? "" : Comment));
        }

        public virtual int ToHashItem()
        {
            // Hashes the same three parts as ToListItem but joined without the ':' separators, so
            // two commands with equal transitions, data text and comment always get the same
            // value.
            return ( "" +
                     TransitionToStr(Transition)+
                     EcTypeConverter.ConvertByteArrayToString(Data)+
                     (String.IsNullOrEmpty(Comment) ? "" : Comment)).GetHashCode();
        }
        #endregion

        #region object overrides

        /// <summary>
        /// Returns the comment of the init command.
        /// </summary>
        public override string ToString()
        {
            // Returns Comment unchanged, so the result is null when no comment was set.
            return Comment;
        }
        #endregion
    }
}
