/*
 * Defines a fixed set of program-block syntax kinds as shared instances of one class, each with a
 * numeric code, a tag name, text ids for display and icon paths. Numeric codes convert to and from
 * these instances, and each kind maps to a compiler kind and to the kinds it may be converted
 * into. Availability starts false for every kind. The first call to AvailableSyntaxTypes or
 * GetConvertableSyntaxTypes reads one feature toggle per kind, marks the enabled kinds, and sets a
 * shared static flag that stops further reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Pelnolia.S7System.Languages;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.ConfigurationsManagement.Toggle;
using Pelnolia.VPSystem.VPManagement.Language;

namespace Pelnolia.S7System.Enumeration
{
    public sealed class EVPS7SystemSyntaxTypes
    {
        public EVPS7SystemSyntaxTypes()
        {
        }

        /// <summary>
        /// Static field initializers run first, in textual order, so the list and all seven named
        /// instances exist before this body runs. The body collects every public static field of
        /// this type into Types by reflection, so Members holds Awl, Fup, Kop, Scl, Cfc, Graph and
        /// Unknown in whatever order GetFields returns them.
        /// </summary>
        static EVPS7SystemSyntaxTypes()
        {
            foreach (var type in typeof(EVPS7SystemSyntaxTypes).GetFields(BindingFlags.Static | BindingFlags.Public)
                .Where(info => info.FieldType == typeof(EVPS7SystemSyntaxTypes))
                .Select(info => (EVPS7SystemSyntaxTypes)info.GetValue(null)))
            {
                Types.Add(type);
            }
        }

        private EVPS7SystemSyntaxTypes(ushort value, string tagname, bool available, int textId, int descrId,
           string imageSourceLarge = "", string imageSourceSmall = "", bool isSwitchable = false)
        {
            Value = value;
            TagName = tagname;
            IsAvailable = available;
            TextId = textId;
            DescrId = descrId;
            ImageSourceSmall = imageSourceSmall;
            ImageSourceLarge = imageSourceLarge;
            IsSwitchable = isSwitchable;
            // This writes the shared static flag, not per-instance state. The named instances are
            // built during static initialization, so the flag is false until the first
            // configuration check.
            _configReady = false;
        }

        private static readonly List<EVPS7SystemSyntaxTypes> Types = new List<EVPS7SystemSyntaxTypes>();

        /// <summary>
        /// Returns a copy, so callers cannot change the registry itself.
        /// </summary>
        internal static EVPS7SystemSyntaxTypes[] Members => Types.ToArray();

        public ushort Value { get; }

        public string TagName { get; }

        public int TextId { get; }

        public int DescrId { get; }

        public string ImageSourceLarge { get; private set; }

        public string ImageSourceSmall { get; private set; }

        /// <summary>
        /// False for every named instance until CheckSyntaxConfiguration turns it on.
        /// </summary>
        public bool IsAvailable { get; internal set; }

        public bool IsSwitchable { get; internal set; }

        /// <summary>
        /// Joins the localized texts for TextId and DescrId with " - ". The language manager is
        /// queried on every access.
        /// </summary>
        public string DisplayName => ((VPAbstractLanguageManager)VPS7SystemLanguageManager.Instance).GetText(TextId, TagName) + " - " + ((VPAbstractLanguageManager)VPS7SystemLanguageManager.Instance).GetText(DescrId);

        public override string ToString()
        {
            return DisplayName;
        }

        public static readonly EVPS7SystemSyntaxTypes Awl = new EVPS7SystemSyntaxTypes(0, "viewAWL", false, 20000115, 20000116, "/Pelnolia.Icons;component/S7Code/S7Network/SyntaxAwl_48.png", "/Pelnolia.Icons;component/S7Code/S7Network/SyntaxAwl_16.png", true);
        public static readonly EVPS7SystemSyntaxTypes Fup = new EVPS7SystemSyntaxTypes(1, "viewFUP", false, 20000117, 20000118, "/Pelnolia.Icons;component/S7Code/S7Network/SyntaxFup_48.png", "/Pelnolia.Icons;component/S7Code/S7Network/SyntaxFup_16.png", true);
        public static readonly EVPS7SystemSyntaxTypes Kop = new EVPS7SystemSyntaxTypes(2, "viewKOP", false, 20000119, 20000120, "/Pelnolia.Icons;component/S7Code/S7Network/SyntaxKop_48.png", "/Pelnolia.Icons;component/S7Code/S7Network/SyntaxKop_16.png", true);
        public static readonly EVPS7SystemSyntaxTypes Scl = new EVPS7SystemSyntaxTypes(32, "viewSCL", false, 20000123, 20000124, "/Pelnolia.Icons;component/S7Code/S7Network/SyntaxScl_48.png", "/Pelnolia.Icons;component/S7Code/S7Network/SyntaxScl_16.png");
        public static readonly EVPS7SystemSyntaxTypes Cfc = new EVPS7SystemSyntaxTypes(16, "viewCFC", false, 20000121, 20000122);
        public static readonly EVPS7SystemSyntaxTypes Graph = new EVPS7SystemSyntaxTypes(48, "viewGRAPH", false, 20000125, 20000126);
        public static readonly EVPS7SystemSyntaxTypes Unknown = new EVPS7SystemSyntaxTypes(65535, "<ohne>", false, 20000127, 20000127);

        /// <summary>
        /// Unlisted codes fall back to Unknown instead of throwing: 5 gives Unknown, while 32 gives
        /// Scl.
        /// </summary>
        public static explicit operator EVPS7SystemSyntaxTypes(ushort value)
        {
            switch (value)
            {
                case 0x00:
                    return Awl;
                case 0x01:
                    return Fup;
                case 0x02:
                    return Kop;
                case 32:
                    return Scl;
                case 16:
                    return Cfc;
                case 48:
                    return Graph;
                default:
                    return Unknown;
            }
        }

        public static explicit operator ushort(EVPS7SystemSyntaxTypes value)
        {
            // A null instance converts to Awl's code 0, so null and Awl give the same ushort.
            return value?.Value ?? Awl.Value;
        }

        public static bool operator ==(EVPS7SystemSyntaxTypes source, EVPS7SystemSyntaxTypes target)
        {
            // Equals is not overridden in this class, so this is reference equality, and two nulls
            // compare equal. It matches because code conversions return the shared named
            // instances.
            return Equals(source, target);
        }

        public static bool operator !=(EVPS7SystemSyntaxTypes source, EVPS7SystemSyntaxTypes target)
        {
            return !Equals(source, target);
        }

        /// <summary>
        /// Awl, Fup and Kop all map to the Awl compiler kind. Codes 16, 48 and 65535 have no entry.
        /// </summary>
        private static readonly Dictionary<ushort, EVPS7CompilerType> SyntaxToCompilerTypeMapping = new Dictionary<ushort, EVPS7CompilerType>
        {
            { (ushort)0, EVPS7CompilerType.Awl },
            { (ushort)1, EVPS7CompilerType.Awl },
            { (ushort)2, EVPS7CompilerType.Awl },
            { (ushort)32, EVPS7CompilerType.Scl }
        };


        public EVPS7CompilerType ToCompilerType()
        {
            // Cfc, Graph and Unknown end up here.
            if (!SyntaxToCompilerTypeMapping.ContainsKey(Value))
            {
                throw new NotSupportedException("There is no mapping for EVPS7SystemSyntaxTypes with Name '" + DisplayName + "'");
            }

            return SyntaxToCompilerTypeMapping[Value];
        }
        public List<EVPS7SystemSyntaxTypes> GetConvertableSyntaxTypes()
        {
            if (!_configReady)
                CheckSyntaxConfiguration();

            // Matches the source by Value and keeps only available targets. For Fup with only
            // viewAWL and viewFUP toggled on, the result is [Awl, Fup]. For Cfc it is always
            // empty, since no pair starts with Cfc.
            return ConvertableSyntaxTypeMapping.Where(kv => kv.Key.Value == Value && kv.Value.IsAvailable).Select(kv => kv.Value).ToList();
        }
        /// <summary>
        /// This initializer comes after the named instances in the text, so they are already built;
        /// placed before them, every pair would hold nulls.
        /// </summary>
        private static readonly ReadOnlyCollection<KeyValuePair<EVPS7SystemSyntaxTypes, EVPS7SystemSyntaxTypes>> ConvertableSyntaxTypeMapping = new List<KeyValuePair<EVPS7SystemSyntaxTypes, EVPS7SystemSyntaxTypes>>()
        {
            new KeyValuePair<EVPS7SystemSyntaxTypes, EVPS7SystemSyntaxTypes>(Awl, Awl),
            new KeyValuePair<EVPS7SystemSyntaxTypes, EVPS7SystemSyntaxTypes>(Awl, Fup),
            new KeyValuePair<EVPS7SystemSyntaxTypes, EVPS7SystemSyntaxTypes>(Awl, Kop),
            new KeyValuePair<EVPS7SystemSyntaxTypes, EVPS7SystemSyntaxTypes>(Fup, Awl),
            new KeyValuePair<EVPS7SystemSyntaxTypes, EVPS7SystemSyntaxTypes>(Fup, Fup),
            new KeyValuePair<EVPS7SystemSyntaxTypes, EVPS7SystemSyntaxTypes>(Fup, Kop),
            new KeyValuePair<EVPS7SystemSyntaxTypes, EVPS7SystemSyntaxTypes>(Kop, Awl),
            new KeyValuePair<EVPS7SystemSyntaxTypes, EVPS7SystemSyntaxTypes>(Kop, Fup),
            new KeyValuePair<EVPS7SystemSyntaxTypes, EVPS7SystemSyntaxTypes>(Kop, Kop),
            new KeyValuePair<EVPS7SystemSyntaxTypes, EVPS7SystemSyntaxTypes>(Scl, Scl)
        }.AsReadOnly();

        /// <summary>
        /// Gibt die Syntaxen zurück, die verfügbar sind.
        /// Die Verfügbarkeit wird im Config File geregelt
        /// </summary>
        public static IEnumerable<EVPS7SystemSyntaxTypes> AvailableSyntaxTypes()
        {
            if (!_configReady)
                CheckSyntaxConfiguration();

            // Sorting by TagName gives an order that does not depend on reflection order.
            return Members.Where(type => type.IsAvailable).OrderBy(type => type.TagName);
        }

        private static void CheckSyntaxConfiguration()
        {
            try
            {

                foreach (var type in Members)
                {
                    // A missing toggle or one that is off leaves the kind unavailable.
                    IVPFeatureToggle toggle = VPBindingManager.Instance.ConfigurationManager.ToggleManager.GetFeatureToggle("network", "", type.TagName);
                    if (toggle != null && toggle.IsOn)
                    {
                        // Only ever set to true; nothing in this class resets it to false.
                        type.IsAvailable = true;
                    }
                }
            }
            finally
            {
                // Setting the flag in finally means a throw from the toggle lookup still counts as
                // done, and the check is not retried. Kinds marked before the failure stay
                // available and the rest stay unavailable, while the exception still reaches the
                // caller.
                _configReady = true;
            }
        }

        /// <summary>
        /// Shared by all instances: the constructor sets it false and the first check sets it true.
        /// </summary>
        private static bool _configReady;
    }
}
