/*
 * Holds one slave-configuration init command: the state transitions it applies to, its raw data
 * bytes and a comment. It also has a helper that converts transitions to and from two-letter
 * codes. GetName and Parse map the same fourteen codes, so each of those codes round-trips through
 * both. EUndef and anything unrecognized end up as "??" or EUndef.
 */
using System.Collections.Generic;
using EcMasterDotNet;

namespace EcCore.UpgradeV15
{
    public class EcSlaveCfgInitCmd
    {
        #region enums
        public enum ETransition
        {
            /// <summary>
            /// EUndef is first, so it is the enum's default value; each other name pairs two state
            /// letters, which GetName turns into the two-letter code.
            /// </summary>
            EUndef, EIp, EPs, EPi, ESp, ESo, ESi, EOs, EOp, EOi, EIb, EBi, EIi, EPp, ESs
        };

        public class ETransitionHelper
        {
            #region funcs
            public static string GetName(ETransition input)
            {
                switch (input)
                {
                    case ETransition.EIp: return "IP";
                    case ETransition.EPs: return "PS";
                    case ETransition.EPi: return "PI";
                    case ETransition.ESp: return "SP";
                    case ETransition.ESo: return "SO";
                    case ETransition.ESi: return "SI";
                    case ETransition.EOs: return "OS";
                    case ETransition.EOp: return "OP";
                    case ETransition.EOi: return "OI";
                    case ETransition.EIb: return "IB";
                    case ETransition.EBi: return "BI";
                    case ETransition.EIi: return "II";
                    case ETransition.EPp: return "PP";
                    case ETransition.ESs: return "SS";

                    // The default label also catches integers cast to ETransition that match no
                    // member, so GetName yields "??" for them instead of throwing.
                    default:
                    case ETransition.EUndef: return "??";
                }
            }
            /// <summary>
            /// The string switch compares exactly and case-sensitively, so "ip", "??", an empty
            /// string or null all fall to default and give EUndef.
            /// </summary>
            public static ETransition Parse(string value)
            {
                switch (value)
                {
                    case "IP": return ETransition.EIp;
                    case "PS": return ETransition.EPs;
                    case "PI": return ETransition.EPi;
                    case "SP": return ETransition.ESp;
                    case "SO": return ETransition.ESo;
                    case "SI": return ETransition.ESi;
                    case "OS": return ETransition.EOs;
                    case "OP": return ETransition.EOp;
                    case "OI": return ETransition.EOi;
                    case "IB": return ETransition.EIb;
                    case "BI": return ETransition.EBi;
                    case "II": return ETransition.EIi;
                    case "PP": return ETransition.EPp;
                    case "SS": return ETransition.ESs;

                    default: return ETransition.EUndef;
                }
            }
            #endregion
        }
        public enum EType
        {
            ECoe, EAoe, EFoe, EEoe
        }
        #endregion

        #region props
        public List<ETransition> Transition { get; set; }
        public byte[] Data { get; set; }
        public string Comment { get; set; }
        #endregion

        #region .ctor
        public EcSlaveCfgInitCmd()
        {
            // Only Transition is created here; Data and Comment stay null until set.
            Transition = new List<ETransition>();
        }
        #endregion

        #region funcs
        /// <summary>
        /// Virtual, so a derived type can supply a name; this base returns an empty string.
        /// </summary>
        public virtual string GenerateName()
        {
            return "";
        }
        #endregion
    }
}
